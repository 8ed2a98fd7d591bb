/*
 * Nested types let object dictionary data entries carry a group label. GroupedODCollection<T> is
 * an ObjectDictionaryDataEntry<T> tagged with a MyCustomGroupName, an observable name and index
 * pair. Two labels created separately with the same Name and Index compare equal and hash alike.
 * The outer class has no members of its own.
 */
namespace TelleVel.ViewModels.Dialogs
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Messaging;
    using TelleVel.Models.DataEntries;
    using TelleVel.Properties;
    using lanbenia.pnds.model.enums;
    using System;
    using System.Linq;

    public class ObjectDictionaryListViewModel
    {
        public interface IGroupedODCollection : IObjectDictionaryElement
        {
            MyCustomGroupName MyCustomGroupName { get; set; }
        }

        public class GroupedODCollection<T> : ObjectDictionaryDataEntry<T>, IGroupedODCollection
        {
            public GroupedODCollection()
            {
                this.Value = default(T);
                this.LastReadValue = default(T);
            }

            public MyCustomGroupName MyCustomGroupName { get; set; }

            public override IObjectDictionaryElement ToObjectDictionaryDataEntry()
            {
                // Clones into a plain ObjectDictionaryDataEntry<T>, so the result no longer
                // carries the MyCustomGroupName label.
                return this.Clone(new ObjectDictionaryDataEntry<T>(), false) as IObjectDictionaryElement;
            }
        }

        public class MyCustomGroupName : ViewModelBase
        {
            public string Name { get; set; }

            public string Index { get; set; }

            private bool expanded;

            public bool Expanded
            {
                get => this.expanded;
                set
                {
                    this.expanded = value;
                    // Only Expanded raises change notification; Name and Index do not.
                    this.RaisePropertyChanged(nameof(this.Expanded));
                }
            }

            public override bool Equals(object obj)
            {
                var cbgn = obj as MyCustomGroupName;
                // Compares Name and Index by value. A null Name or Index on this instance throws.
                return cbgn != null && this.Name.Equals(cbgn.Name) && this.Index.Equals(cbgn.Index);
            }

            public override int GetHashCode()
            {
                // Equal pairs concatenate to equal strings, so the hash stays consistent with
                // Equals. Different pairs can still collide, for example "Ab" with "1" and "A"
                // with "b1".
                return (this.Name + this.Index).GetHashCode();
            }
        }
    }
}
