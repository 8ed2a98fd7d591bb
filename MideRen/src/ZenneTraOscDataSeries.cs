/*
 * Stores time-ordered samples in a linked list of fixed 1024-sample arrays and hands out cursors
 * that walk through them. AddData appends under a lock on the list. It fills the last block, links
 * a fresh block only after that block holds its first sample, then counts the sample and raises a
 * change for Length. The nested iterator keeps a block node and an index into that block, and its
 * step and search methods rely on two invariants that AddData keeps: every linked block holds at
 * least one sample, and every block but the last is full. Cursors share the blocks with the series
 * and read them without taking the lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

#pragma warning disable IDE1006

namespace MideRen
{
    /// <summary>
    /// Represents the data series of live data samples that are all linked
    /// together by their sampling time. This class takes a time and value
    /// for each sample and creates a sample from them.
    /// </summary>
    public class ZenneTraOscDataSeries : IZenneTraOscDataSeries, INotifyPropertyChanged
    {
        /// <summary>
        /// Chain of blocks in time order; it is also the object locked during appends.
        /// </summary>
        private readonly LinkedList<SampleDataBlock> _dataBlocksList = new LinkedList<SampleDataBlock>();
        private int _length;
        /// <summary>
        /// Time of the newest sample, compared with each new time so that samples stay in
        /// non-decreasing order; it is 0 before anything is added.
        /// </summary>
        private double _lastTimeValue;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the total sample count.
        /// </summary>
        /// <value>
        /// The total sample count.
        /// </value>
        public int Length => _length;

        /// <summary>
        /// Gets the sample time of the last added sample.
        /// </summary>
        /// <value>
        /// The sample time of the last added sample.
        /// </value>
        public double LastTimeSample => _lastTimeValue;

        /// <summary>
        /// Gets an iterator, that can be used to iterate through all
        /// samples in this data series. The returned iterator always
        /// starts at the beginning, even if another iterator for this
        /// instance already exists.
        /// </summary>
        /// <returns>New iterator</returns>
        public IZenneTraOscDataSeriesIterator GetIterator() => new ZenneTraOscDataSeriesIterator(this, _dataBlocksList.First, 0);

        /// <summary>
        /// Adds a new live <see cref="ZenneTraOscDataSample"/> with the given time and value.
        /// Data must be added sequentially based on the sample time.
        /// A data series can not contain two or more samples with the same
        /// time code.
        /// </summary>
        /// <param name="time">The sampling time.</param>
        /// <param name="value">The sampled value.</param>
        /// <exception cref="ArgumentOutOfRangeException">Throws this exception when the
        /// given sampling time is smaller than the last added sample time.
        /// Data must be added sequentially.</exception>
        public void AddData(double time, double value)
        {
            lock (_dataBlocksList)
            {
                // Equal times pass this check; only a time earlier than the last one is refused,
                // under the lock and before anything changes. The first sample may have any time.
                if (_length > 0 && time < _lastTimeValue)
                {
                    throw new ArgumentOutOfRangeException(nameof(time), "The sampling time is not sequential.");
                }

                bool addNewBlockAfter = false;
                SampleDataBlock block = null;
                // The last block is reused while it has room. When the list is empty or the last
                // block holds 1024 samples, a new block is started, which is why every block
                // except the last is full.
                if (_dataBlocksList.Last != null && _dataBlocksList.Last.Value.Size < SampleDataBlock.Capacity)
                {
                    block = _dataBlocksList.Last.Value;
                }
                else
                {
                    block = new SampleDataBlock();
                    addNewBlockAfter = true;
                }

                block.AddData(new ZenneTraOscDataSample(time, value));

                // The new block is linked only after it holds a sample, so no iterator or search
                // ever finds an empty block in the list.
                if (addNewBlockAfter)
                {
                    _dataBlocksList.AddLast(block);
                }

                _lastTimeValue = time;
                ++_length;

                // Raised while the lock is still held, so handlers run on the adding thread before
                // any other append can start.
                NotifyPropertyChanged(nameof(Length));
            }
        }

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Represents a sample data block that stores
        /// a number of <see cref="ZenneTraOscDataSample"/>s.
        /// The capacity is fixed at 1024.
        /// </summary>
        private sealed class SampleDataBlock
        {
            /// <summary>
            /// Gets the capacity of this data block in number of samples.
            /// </summary>
            public const int Capacity = 1024;

            /// <summary>
            /// Gets the number of samples filled in this instance with values.
            /// Like a string, a <see cref="SampleDataBlock"/> doesn't have empty space.
            /// Filled samples start at index 0.
            /// </summary>
            /// <value>
            /// The size.
            /// </value>
            public int Size { get; private set; }

            /// <summary>
            /// Gets a reference to the value of the sample at the
            /// given index. The index must be smaller than <see cref="Size"/>.
            /// </summary>
            /// <value>
            /// Reference to the value of the sample at the index.
            /// </value>
            public ref ZenneTraOscDataSample this[int i] => ref _samples[i];

            /// <summary>
            /// Adds the given sample to this data block and increases <see cref="Size"/>.
            /// </summary>
            /// <param name="sample">The sample.</param>
            /// <exception cref="InvalidOperationException">Throws an <see cref="InvalidOperationException"/>
            /// when the block is full.
            /// </exception>
            public void AddData(ZenneTraOscDataSample sample)
            {
                // Samples fill slots 0 through Size-1 in order; slots past Size keep default
                // samples, which the indexer still returns because only the array bounds are
                // checked.
                if (Size < Capacity)
                {
                    _samples[Size] = sample;
                    ++Size;
                }
                else
                {
                    throw new InvalidOperationException(Properties.Resources.SampleDataBlock_AddData_The_data_block_is_full);
                }
            }

            /// <summary>
            /// Allocated at full capacity up front, so adding never resizes or copies the array.
            /// </summary>
            private readonly ZenneTraOscDataSample[] _samples = new ZenneTraOscDataSample[Capacity];
        }

        /// <summary>
        /// Iterates through samples in a data series.
        /// </summary>
        /// <seealso cref="IZenneTraOscDataSeriesIterator" />
        private class ZenneTraOscDataSeriesIterator : IZenneTraOscDataSeriesIterator, IEquatable<IZenneTraOscDataSeriesIterator>
        {
            /// <summary>
            /// The position is the pair of block node and index within that block; the node is null
            /// only for an iterator taken from an empty series.
            /// </summary>
            private readonly ZenneTraOscDataSeries _parent;
            private LinkedListNode<SampleDataBlock> _linkedListNode;
            private int _valueIndex;

            /// <summary>
            /// Initializes a new instance of the <see cref="ZenneTraOscDataSeriesIterator"/> class.
            /// </summary>
            /// <param name="parent">The parent.</param>
            /// <param name="linkedListNode">The linked list node.</param>
            /// <param name="valueIndex">Index of the value.</param>
            public ZenneTraOscDataSeriesIterator(
                ZenneTraOscDataSeries parent,
                LinkedListNode<SampleDataBlock> linkedListNode,
                int valueIndex)
            {
                _parent = parent;
                _linkedListNode = linkedListNode;
                _valueIndex = valueIndex;
            }

            /// <summary>
            /// Gets the current value.
            /// </summary>
            /// <value>
            /// The current value.
            /// </value>
            public ZenneTraOscDataSample Value => _linkedListNode.Value[_valueIndex];

            /// <summary>
            /// Gets a reference to the current value.
            /// </summary>
            /// <value>
            /// The current value.
            /// </value>
            public ref ZenneTraOscDataSample ValueRef => ref _linkedListNode.Value[_valueIndex];

            /// <summary>
            /// Gets the data series.
            /// </summary>
            /// <value>
            /// The data series.
            /// </value>
            public IZenneTraOscDataSeries DataSeries => _parent;

            /// <summary>
            /// Attempts to move to the previous position.
            /// </summary>
            /// <returns>
            /// <c>true</c> if the move was successful; otherwise, <c>false</c>.
            /// </returns>
            public bool MovePrevious()
            {
                if (!Attach())
                {
                    return false;
                }

                // Within a block, step back one slot.
                if (_valueIndex > 0)
                {
                    --_valueIndex;
                    return true;
                }

                // Crossing into the previous block lands on its slot 1023, which holds a real
                // sample because any block with a successor is full.
                if (_linkedListNode.Previous != null)
                {
                    _linkedListNode = _linkedListNode.Previous;
                    _valueIndex = SampleDataBlock.Capacity - 1;
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Attempts to move to the next position.
            /// </summary>
            /// <returns>
            /// <c>true</c> if the move was successful; otherwise, <c>false</c>.
            /// </returns>
            public bool MoveNext()
            {
                if (!Attach())
                {
                    return false;
                }

                // Steps forward while a filled slot follows in the current block.
                if (_valueIndex < _linkedListNode.Value.Size - 1)
                {
                    ++_valueIndex;
                    return true;
                }
                else if (_valueIndex == SampleDataBlock.Capacity - 1 && _linkedListNode.Next != null)
                {
                    // Only a full block has a successor, so reaching slot 1023 with a next block
                    // means the next sample is slot 0 of that block; for example slot 1023 of the
                    // first block moves to slot 0 of the second.
                    _linkedListNode = _linkedListNode.Next;
                    _valueIndex = 0;
                    return true;
                }

                // At the last sample of the series, including the end of a partly filled last
                // block, the position stays where it is.
                return false;
            }

            /// <summary>
            /// An iterator taken from an empty series starts at the first sample once one exists.
            /// </summary>
            /// <returns><c>true</c> if the iterator points at a sample.</returns>
            private bool Attach()
            {
                if (_linkedListNode == null)
                {
                    _linkedListNode = _parent._dataBlocksList.First;
                    _valueIndex = 0;
                }

                return _linkedListNode != null;
            }

            /// <summary>
            /// Finds the last sample that has a time at most equal to the given one.
            /// </summary>
            /// <param name="time">The time.</param>
            /// <returns>
            /// <c>true</c> if the new position is a different one; otherwise, <c>false</c>.
            /// </returns>
            public bool FindLastLessOrEqual(double time)
            {
                // The old position is kept so that the result can report whether the search moved
                // the cursor.
                var prevLinkedListNode = _linkedListNode;
                var prevValueIndex = _valueIndex;

                // An iterator created on an empty series starts at the first block once samples
                // exist; if the series is still empty nothing changes and false is returned.
                if (_linkedListNode == null)
                {
                    _linkedListNode = _parent._dataBlocksList.First;
                    _valueIndex = 0;
                }

                if (_linkedListNode != null)
                {
                    // The search direction comes from the current sample: at or before the target
                    // it searches forward, otherwise backward.
                    if (_linkedListNode.Value[_valueIndex].Time <= time)
                    {
                        // Skips whole blocks whose first sample is still at or before the target,
                        // so that only one block is then scanned sample by sample.
                        while (_linkedListNode.Next != null)
                        {
                            if (!(_linkedListNode.Next.Value[0].Time <= time))
                            {
                                break;
                            }

                            _linkedListNode = _linkedListNode.Next;
                            _valueIndex = 0;
                        }

                        // Walks forward while the next sample is still at or before the target.
                        // With times equal to sample numbers, a start at slot 0 of the first block
                        // and a target of 1500.5, the block loop moves to the second block (first
                        // time 1024) and stops before the third (2048). This loop then stops at
                        // slot 476, time 1500.
                        while (_valueIndex < _linkedListNode.Value.Size - 1)
                        {
                            if (!(_linkedListNode.Value[_valueIndex + 1].Time <= time))
                            {
                                break;
                            }

                            ++_valueIndex;
                        }
                    }
                    else
                    {
                        // Skips back over previous blocks whose last sample is still after the
                        // target, landing on the last slot of each.
                        while (_linkedListNode.Previous != null)
                        {
                            if (!(_linkedListNode.Previous.Value[_linkedListNode.Previous.Value.Size - 1].Time > time))
                            {
                                break;
                            }

                            _linkedListNode = _linkedListNode.Previous;
                            _valueIndex = _linkedListNode.Value.Size - 1;
                        }

                        // Steps back one sample at a time, crossing into the previous block at
                        // most once, until a sample is at or before the target. If every sample is
                        // later than the target, the cursor rests on the first sample, whose time
                        // is still greater, so callers must check the time.
                        while (_linkedListNode.Value[_valueIndex].Time > time)
                        {
                            if (_valueIndex > 0)
                            {
                                --_valueIndex;
                            }
                            else if (_linkedListNode.Previous != null)
                            {
                                _linkedListNode = _linkedListNode.Previous;
                                _valueIndex = _linkedListNode.Value.Size - 1;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }

                // True whenever the node or the index differs, including the move from a null node
                // to the first block.
                return prevLinkedListNode != _linkedListNode || prevValueIndex != _valueIndex;
            }

            /// <summary>
            /// Finds the first sample that has a time at least equal to the given one.
            /// </summary>
            /// <param name="time">The time.</param>
            /// <returns>
            /// <c>true</c> if the new position is a different one; otherwise, <c>false</c>.
            /// </returns>
            public bool FindFirstEqualOrGreater(double time)
            {
                var prevLinkedListNode = _linkedListNode;
                var prevValueIndex = _valueIndex;

                if (_linkedListNode == null)
                {
                    _linkedListNode = _parent._dataBlocksList.First;
                    _valueIndex = 0;
                }

                if (_linkedListNode != null)
                {
                    // Searches forward when the current sample is earlier than the target,
                    // otherwise backward.
                    if (_linkedListNode.Value[_valueIndex].Time < time)
                    {
                        // Skips blocks that end before the target; at the last block it stops even
                        // if that block also ends before it.
                        while (_linkedListNode.Value[_linkedListNode.Value.Size - 1].Time < time)
                        {
                            if (_linkedListNode.Next != null)
                            {
                                _linkedListNode = _linkedListNode.Next;
                                _valueIndex = 0;
                            }
                            else
                            {
                                break;
                            }
                        }

                        // Steps to the first sample at or after the target. When no such sample
                        // exists, the cursor ends on the last sample of the series, whose time is
                        // still smaller.
                        while (_linkedListNode.Value[_valueIndex].Time < time)
                        {
                            if (_valueIndex < _linkedListNode.Value.Size - 1)
                            {
                                ++_valueIndex;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Moves back over previous blocks whose last sample still meets the
                        // target, landing on their last slot.
                        while (_linkedListNode.Previous != null)
                        {
                            if (!(_linkedListNode.Previous.Value[_linkedListNode.Previous.Value.Size - 1].Time >= time))
                            {
                                break;
                            }

                            _linkedListNode = _linkedListNode.Previous;
                            _valueIndex = _linkedListNode.Value.Size - 1;
                        }

                        // Steps back while the previous sample in the block still meets the
                        // target. With times equal to sample numbers, a start at slot 10 of the
                        // third block and a target of 1000.5 hops back to slot 1023 of the first
                        // block. It then walks down to slot 1001, time 1001, because sample 1000
                        // is earlier than the target.
                        while (_valueIndex > 0)
                        {
                            if (!(_linkedListNode.Value[_valueIndex - 1].Time >= time))
                            {
                                break;
                            }

                            --_valueIndex;
                        }
                    }
                }

                return prevLinkedListNode != _linkedListNode || prevValueIndex != _valueIndex;
            }

            /// <summary>
            /// Clones the current instance of <see cref="IZenneTraOscDataSeriesIterator"/>.
            /// The clone will start at the same position as the current position.
            /// </summary>
            /// <returns>Cloned iterator with current position.</returns>
            public IZenneTraOscDataSeriesIterator Clone() => new ZenneTraOscDataSeriesIterator(_parent, _linkedListNode, _valueIndex);

            /// <summary>
            /// Indicates whether the current object is equal to another object of the same type.
            /// </summary>
            /// <param name="other">An object to compare with this object.</param>
            /// <returns><c>true</c> if the current object is equal to the <paramref name="other">other</paramref>
            /// parameter; otherwise, <c>false</c>.
            /// </returns>
            public override bool Equals(object other)
            {
                // Equality means the same series, the same block node by reference and the same
                // index, so a clone compares equal until either one moves.
                return other is ZenneTraOscDataSeriesIterator iterator &&
                       _parent == iterator._parent &&
                       _linkedListNode == iterator._linkedListNode &&
                       _valueIndex == iterator._valueIndex;
            }

            /// <summary>
            /// Determines whether the specified iterator is equal to this instance.
            /// </summary>
            /// <param name="other">The iterator to compare with this instance.</param>
            /// <returns>
            ///   <c>true</c> if the specified iterator is equal to this instance; otherwise, <c>false</c>.
            /// </returns>
            bool IEquatable<IZenneTraOscDataSeriesIterator>.Equals(IZenneTraOscDataSeriesIterator other) => Equals((object)other);
        }
    }
}
