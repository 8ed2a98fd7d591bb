using System.Collections.ObjectModel;

namespace DorlaDor
{
    public interface IComProvider
    {
        /// <summary>
        /// One bus adapter for each bus hardware the device library reports.
        /// </summary>
        Collection<IBusAdapter> ScanForAdapters();
    }
}
