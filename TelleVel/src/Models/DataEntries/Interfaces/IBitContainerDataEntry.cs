/*
 * Entry holding a bit mask and masked value, with a check for overlap against another entry's
 * bits.
 */
namespace TelleVel.Models.DataEntries.Interfaces
{
    public interface IBitContainerDataEntry: IObjectDictionaryElement
    {
       uint GetBitMask { get; }

        int GetMaskedValue { get; }

        bool IsOverlap(IBitContainerDataEntry dataEntry);
    }
}
