/*
 * Holds a lower and an upper bound for a comparable object dictionary entry. Each setter stores
 * the new bound, checks the pair and restores the old bound if the maximum is not above the
 * minimum. The check is skipped when either bound equals default(T).
 */
using System;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.Interfaces;
using TelleVel.Tree.Interfaces;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{
    [Serializable]
    public class ObjectDictionaryMinMaxDataEntry<T> : ObjectDictionaryDataEntry<T>, IMinMax<T> where T : IComparable
    {
        T mmin;
        T mmax;

        public ObjectDictionaryMinMaxDataEntry() :base (){ }
        /// <summary>
        /// The constructor writes both fields directly, so any pair is stored without being
        /// checked.
        /// </summary>
        public ObjectDictionaryMinMaxDataEntry(T min, T max) : base()
        {
            mmax = max;
            mmin = min;

            if (!CheckMaxGreatherThanMin())
            {
                return;
            }
        }

        [XmlElement]
        public T Min
        {
            get
            {
                return mmin;
            }
            set
            {
                T old = mmin;
                mmin = value;
                // With int min 5 and max 10, setting Min to 12 reverts to 5; setting it to 0, the
                // default, is kept because no check runs.
                if (!CheckMaxGreatherThanMin())
                {
                    mmin = old;
                }
            }
        }

        [XmlElement]
        public T Max
        {
            get
            {
                return mmax;
            }
            set
            {
                T old = mmax;
                mmax = value;
                if (!CheckMaxGreatherThanMin())
                {
                    mmax = old;
                }
            }
        }
        public override Item Clone(Item item = null, bool newID = false)
        {
            // A new clone starts from this entry's bounds, while an item passed in keeps its own
            // bounds; newID defaults to false here.
            ObjectDictionaryMinMaxDataEntry<T> clone = (ObjectDictionaryMinMaxDataEntry<T>)item ?? new ObjectDictionaryMinMaxDataEntry<T>(Min, Max);
            clone = (ObjectDictionaryMinMaxDataEntry<T>)base.Clone(clone, newID);            
            return clone;
        }

        #region Private members

        bool CheckMaxGreatherThanMin()
        {
            // Perform the check only if both values are non default
            if (Equals(mmin, default(T)) == false && Equals(mmax, default(T)) == false)
                return (mmax.CompareTo(mmin) == 1);
            else
                return true;
        }

        #endregion Private members
    }
}
