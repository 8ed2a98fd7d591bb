/*
 * Tests ZenneTraOscDataSeries, a time-ordered sample store read through iterators that search and
 * step across its storage blocks, and ZenneTraViewPort, an immutable time window that can be
 * shifted and zoomed.
 */
using System;
using MideRen;
using Xunit;

public class DataSeriesTests
{
    [Fact]
    public void SeriesStoresSamplesAcrossBlocksAndIteratorsFindThem()
    {
        var series = new ZenneTraOscDataSeries();
        // An iterator on an empty series can move neither way.
        var early = series.GetIterator();
        Assert.False(early.MoveNext());
        Assert.False(early.MovePrevious());

        // Times run from -10 to 2989 and each value is twice the index, so the time 1500 holds
        // (1500 + 10) * 2 = 3020.
        for (int i = 0; i < 3000; i++)
            series.AddData(i - 10, i * 2);
        Assert.Equal(3000, series.Length);
        Assert.Equal(2989, series.LastTimeSample);

        // An iterator taken while the series was empty starts at the first sample.
        Assert.True(early.MoveNext());
        Assert.Equal(-9, early.Value.Time);

        var it = series.GetIterator();
        Assert.Equal(-10, it.Value.Time);
        Assert.True(it.FindLastLessOrEqual(1500.5));
        Assert.Equal(1500, it.Value.Time);
        Assert.Equal(3020, it.Value.Value);
        var end = it.Clone();
        Assert.True(end.FindFirstEqualOrGreater(2000.5));
        Assert.Equal(2001, end.Value.Time);
        // The search also moves backwards from a later position, from 2001 back to 1001.
        Assert.True(end.FindFirstEqualOrGreater(1000.5));
        Assert.Equal(1001, end.Value.Time);

        // Walking forward crosses block borders sample by sample up to the end iterator.
        int steps = 0;
        var walk = it.Clone();
        end.FindFirstEqualOrGreater(2500);
        while (walk.MoveNext() && !walk.Equals(end))
            steps++;
        // From 1500 to 2500 is 1000 moves; the loop stops on the move that reaches the end
        // iterator, so it counts 999.
        Assert.Equal(999, steps);
        Assert.Equal(2500, walk.Value.Time);
        Assert.True(walk.MovePrevious());
        Assert.Equal(2499, walk.Value.Time);

        // Time 0 is earlier than the last time 2989, so the sample is refused.
        var ex = Assert.Throws<ArgumentOutOfRangeException>(() => series.AddData(0, 0));
        Assert.Equal("time", ex.ParamName);
    }

    [Fact]
    public void ViewPortOffsetsZoomsAndRejectsReversedRanges()
    {
        var viewPort = new ZenneTraViewPort(0, 100).Offset(50);
        Assert.Equal(50, viewPort.StartTime);
        Assert.Equal(100, viewPort.Width);
        // Zooming by 0.5 around time 100 halves each edge's distance to it: 50..150 becomes
        // 75..125.
        var zoomed = viewPort.Zoom(100, 0.5);
        Assert.Equal(75, zoomed.StartTime);
        Assert.Equal(125, zoomed.EndTime);

        // A window that ends before it starts, or a zoom factor of 0, is rejected.
        Assert.Throws<ArgumentException>(() => new ZenneTraViewPort(10, 0));
        Assert.Throws<ArgumentException>(() => viewPort.Zoom(0, 0));
    }
}
