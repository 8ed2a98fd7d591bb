using System;
using System.Collections.Generic;
using lanbenia.techbase.threading;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

public class SafeCallThreadTests
{
    private class ListSink : ILogEventSink
    {
        public readonly List<LogEvent> Events = new List<LogEvent>();
        public void Emit(LogEvent logEvent) { lock (Events) Events.Add(logEvent); }
    }

    [Fact]
    public void ExceptionOfTheWorkerIsLoggedNotThrown()
    {
        var sink = new ListSink();
        Log.Logger = new LoggerConfiguration().WriteTo.Sink(sink).CreateLogger();

        var thread = SafeCallThread.Create(() => throw new InvalidOperationException("scan failed"));
        Assert.True(thread.IsBackground);
        SafeCallThread.Run(thread);
        thread.Join();

        var logged = Assert.Single(sink.Events);
        Assert.Equal(LogEventLevel.Error, logged.Level);
        Assert.Equal("scan failed", logged.Exception.Message);
    }
}
