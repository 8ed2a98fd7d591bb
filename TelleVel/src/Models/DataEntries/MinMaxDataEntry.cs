/*
 * Holds a lower and an upper bound for a comparable data entry, and each setter silently ignores a
 * new bound that would put the maximum at or below the minimum.
 */
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.Interfaces;
using TelleVel.Tree.Interfaces;
using System;
using System.Xml.Serialization;

namespace TelleVel.Models.DataEntries
{
    [Serializable]
    public class MinMaxDataEntry<T> : DataEntry<T>, IMinMax<T> where T : IComparable
    {
        T mmin;
        T mmax;
        public MinMaxDataEntry() { }
        public MinMaxDataEntry(T min, T max)
        {
            mmax = max;
            mmin = min;

            if (!CheckMaxGreatherThanMin())
            {
                return;
            }
        }

        public T Min
        {
            get
            {
                return mmin;
            }
            set
            {
                // For min 2 and max 10, a new minimum of 5 is kept and 12 is ignored; if the
                // stored pair is already out of order, any value is accepted.
                if (!CheckMaxGreatherThanMin() || mmax.CompareTo(value) > 0)
                {
                    mmin = value;
                }
            }
        }

        public T Max
        {
            get
            {
                return mmax;
            }
            set
            {
                if (!CheckMaxGreatherThanMin() || value.CompareTo(mmin) > 0)
                {
                    mmax = value;
                }
            }
        }

        #region Private members

        /// <summary>
        /// Only a comparison result of exactly 1 counts as greater, so equal bounds fail the check.
        /// </summary>
        bool CheckMaxGreatherThanMin()
        {
            return (mmax.CompareTo(mmin) == 1);
        }

        #endregion Private members
    }
}
