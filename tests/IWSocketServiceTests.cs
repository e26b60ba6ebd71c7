/*
 * Exercises the two IW host clients, IWSocketService and IWSocketService2, against a host program
 * on TCP port 750, and also tests their message building and parsing, event raising and
 * IWDictionary, none of which need a connection. The two connected test classes share the "IW
 * host" collection, so one host process started by IWHostFixture serves both. Test parallelization
 * is off, so these tests run one after another against the same host. Calls that could block are
 * wrapped in Within, and async replies are awaited through a ManualResetEvent with a five-second
 * limit. Most connected tests capture their results, disconnect, and only then compare values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SYTAREX.Services;
using Xunit;

/// <summary>
/// Both connected classes use this collection name, so they share the IWHostFixture instance, and
/// the host is started once for both instead of once per class.
/// </summary>
[Collection("IW host")]
public class IWSocketServiceTests
{
    /// <summary>
    /// Every connected test starts here; a false return from Connect fails the test at once instead
    /// of letting later calls run with no host.
    /// </summary>
    static IWSocketService Connected()
    {
        IWSocketService service = new IWSocketService();
        Assert.True(service.Connect());
        return service;
    }

    /// <summary>
    /// Runs a call that waits for the host, failing the test if it does not return in time.
    /// </summary>
    internal static T Within<T>(Func<T> call)
    {
        // Running the call on a pool thread lets the test thread give up after 20000 ms; the call
        // itself is not cancelled and may go on running after the assertion fails.
        Task<T> task = Task.Run(call);
        Assert.True(task.Wait(20000), "the call did not return");
        // If the call threw, Result rethrows the failure wrapped in an AggregateException.
        return task.Result;
    }

    /// <summary>
    /// Checks the shape both clients must produce for the Pumps table: the first two columns are
    /// named Pump and Flow, there are two rows, and the second row holds P2 and 7. The values are
    /// compared as strings, so a column typed as a number would not match.
    /// </summary>
    internal static void AssertPumps(DataTable table)
    {
        Assert.Equal(new[] { "Pump", "Flow" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName });
        Assert.Equal(2, table.Rows.Count);
        Assert.Equal("P2", table.Rows[1]["Pump"]);
        Assert.Equal("7", table.Rows[1]["Flow"]);
    }

    [Fact]
    public void SetThenGetTwiceOnOneConnection()
    {
        IWSocketService service = Connected();

        // Arguments alternate name and value, so two variables are set in one call.
        service.IWSetVariables("a", "1", "b", "2");
        IWDictionary first = service.IWGetVariables("a", "b");
        // The async set is followed straight away by a sync get on the same connection, and second
        // is expected to hold 3 for a and the unchanged 2 for b.
        service.IWSetVariablesASync("a", "3");
        IWDictionary second = service.IWGetVariables("a", "b");
        // A get with no names must still return, and it must return an empty dictionary; Within
        // fails the test if the call blocks.
        Assert.Empty(Within(() => service.IWGetVariables()));
        service.Disconnect();

        // first was read before the async set, so expecting 1 here also checks that a later reply
        // does not change an earlier dictionary.
        Assert.Equal("1", first["a"]);
        Assert.Equal("2", first["b"]);
        Assert.Equal("3", second["a"]);
        Assert.Equal("2", second["b"]);
    }

    [Fact]
    public void GetOneVariableAndExecute()
    {
        IWSocketService service = Connected();

        service.IWSetVariables("pressure", "4.2");
        Assert.Equal("4.2", service.IWGetVariable("pressure"));
        // IWExecute sends command text and returns the host's reply; the test expects the answer
        // to Show pressure to be the value just set.
        Assert.Equal("4.2", service.IWExecute("Show pressure"));
        service.Disconnect();
    }

    [Fact]
    public void GetTableSyncAndAsync()
    {
        IWSocketService service = Connected();
        DataTable received = null;
        ManualResetEvent arrived = new ManualResetEvent(false);
        // The handler keeps the table delivered through IWGetTableReceived and signals the waiting
        // test thread.
        service.IWGetTableReceived += delegate(DataTable dt) { received = dt; arrived.Set(); };

        AssertPumps(service.IWGetTable("Pumps"));
        // The async request does not return the table; the test waits for it on the event instead.
        service.IWGetTableASync("Pumps");
        Assert.True(arrived.WaitOne(5000));
        service.Disconnect();

        AssertPumps(received);
    }

    [Fact]
    public void AsyncGetAfterSyncGetCallsTheHandler()
    {
        IWSocketService service = Connected();
        IWDictionary received = null;
        ManualResetEvent arrived = new ManualResetEvent(false);

        service.IWSetVariables("c", "5");
        // The result of this sync get is discarded; it is there so that the async request which
        // follows goes out on a connection that has already served a sync read.
        service.IWGetVariables("c");
        // This overload takes the callback first and the variable names after it; the callback
        // receives the reply dictionary.
        service.IWGetVariablesASync(delegate(IWDictionary v) { received = v; arrived.Set(); }, "c");
        Assert.True(arrived.WaitOne(5000));
        service.Disconnect();

        Assert.Equal("5", received["c"]);
    }

    [Fact]
    public void MessageTheHostDidNotKnowReachesIWMessageReceived()
    {
        IWSocketService service = Connected();
        string message = null;
        ManualResetEvent arrived = new ManualResetEvent(false);
        service.IWMessageReceived += delegate(string m) { message = m; arrived.Set(); };

        // Send with a null callback writes raw text that is neither a Set nor a Get, and the test
        // expects the host's answer, the text unknown, to arrive through IWMessageReceived.
        service.Send(null, "{Hello host}");
        // With IWSocketService the reply is read only after an explicit IWReceive call; the
        // IWSocketService2 version of this test sends and then just waits.
        service.IWReceive();
        Assert.True(arrived.WaitOne(5000));
        service.Disconnect();

        Assert.Equal("unknown", message);
    }
}

/// <summary>
/// Repeats the first class's scenarios for IWSocketService2, whose Send takes only the text and
/// whose IWGetVariablesASync also comes in a form without a callback.
/// </summary>
[Collection("IW host")]
public class IWSocketService2Tests
{
    static IWSocketService2 Connected()
    {
        IWSocketService2 service = new IWSocketService2();
        Assert.True(service.Connect());
        return service;
    }

    [Fact]
    public void SetThenGetTwiceOnOneConnection()
    {
        IWSocketService2 service = Connected();

        service.IWSetVariables("x", "10", "y", "20");
        IWDictionary first = service.IWGetVariables("x", "y");
        service.IWSetVariables("x", "11");
        IWDictionary second = service.IWGetVariables("x", "y");
        // y was not touched by the second set, so the single-variable get must still read 20.
        Assert.Equal("20", service.IWGetVariable("y"));
        // An empty request must return an empty dictionary here as well, within Within's limit.
        Assert.Empty(IWSocketServiceTests.Within(() => service.IWGetVariables()));
        service.Disconnect();

        Assert.Equal("10", first["x"]);
        Assert.Equal("20", first["y"]);
        Assert.Equal("11", second["x"]);
    }

    [Fact]
    public void GetTableSyncAndAsync()
    {
        IWSocketService2 service = Connected();
        DataTable received = null;
        ManualResetEvent arrived = new ManualResetEvent(false);
        service.IWGetTableReceived += delegate(DataTable dt) { received = dt; arrived.Set(); };

        // The same table checks as for the first client, through the shared AssertPumps.
        IWSocketServiceTests.AssertPumps(service.IWGetTable("Pumps"));
        service.IWGetTableASync("Pumps");
        Assert.True(arrived.WaitOne(5000));
        service.Disconnect();

        IWSocketServiceTests.AssertPumps(received);
    }

    [Fact]
    public void AsyncGetsAfterSyncGetCallTheHandlerAndRaiseTheEvent()
    {
        IWSocketService2 service = Connected();
        IWDictionary byHandler = null, byEvent = null;
        ManualResetEvent handled = new ManualResetEvent(false), raised = new ManualResetEvent(false);
        // The event subscription serves the async get without a callback, which has no other way
        // to deliver its reply.
        service.IWGetVariblesReceived += delegate(IWDictionary v) { byEvent = v; raised.Set(); };

        service.IWSetVariables("z", "7");
        service.IWGetVariables("z");
        service.IWGetVariablesASync("z");
        Assert.True(raised.WaitOne(5000));
        // The callback form is awaited on its own event, so each of the two delivery paths is
        // checked separately.
        service.IWGetVariablesASync(delegate(IWDictionary v) { byHandler = v; handled.Set(); }, "z");
        Assert.True(handled.WaitOne(5000));
        service.Disconnect();

        Assert.Equal("7", byEvent["z"]);
        Assert.Equal("7", byHandler["z"]);
    }

    [Fact]
    public void MessageTheHostDidNotKnowReachesIWMessageReceived()
    {
        IWSocketService2 service = Connected();
        string message = null;
        ManualResetEvent arrived = new ManualResetEvent(false);
        service.IWMessageReceived += delegate(string m) { message = m; arrived.Set(); };

        // No receive call follows the send; the reply is expected to reach IWMessageReceived
        // without one.
        service.Send("{Hello host}");
        Assert.True(arrived.WaitOne(5000));
        service.Disconnect();

        Assert.Equal("unknown", message);
    }
}

/// <summary>
/// These tests are outside the "IW host" collection, so with parallelization off the shared host on
/// port 750 is not running while they run; one test starts its own host on that port.
/// </summary>
public class IWMessageTests
{
    /// <summary>
    /// A SocketService subclass whose Raise passes its Changed event to SafeRaiseEvent, so the test
    /// can fire it.
    /// </summary>
    class Raiser : SocketService
    {
        public event System.EventHandler Changed;

        public void Raise()
        {
            SafeRaiseEvent(Changed, System.EventArgs.Empty);
        }
    }

    [Fact]
    public void SafeRaiseEventRunsAFormSubscriberOnItsThreadAndEveryOtherOnce()
    {
        ThreadSafeClassTests.SubscriberForm form = ThreadSafeClassTests.SubscriberForm.Start();
        Raiser raiser = new Raiser();
        raiser.Changed += form.OnChanged;
        raiser.Changed += delegate { form.Calls.Add("plain"); };

        raiser.Raise();
        form.Stop();

        // The form's handler, added first, records that it ran on the form's thread, then the
        // plain delegate records plain; each appears exactly once and in that order.
        Assert.Equal(new[] { "form on its thread", "plain" }, form.Calls);
    }

    class IWRaiser : IWSocketService
    {
        /// <summary>
        /// Calls the three raise helpers of IWSocketService with null payloads; the test checks
        /// only which subscribers run and on which thread, not what they receive.
        /// </summary>
        public void Raise(IWGetVariblesReceivedDelegate variables, IWGetTableReceivedDelegate table, IWMessageReceivedDelegate message)
        {
            SafeRaiseIWGetVariblesReceived(variables, null);
            SafeRaiseIWGetTableReceived(table, null);
            SafeRaiseMessageReceived(message, null);
        }
    }

    [Fact]
    public void IWSocketServiceRaisesRunAFormSubscriberOnItsThreadAndEveryOtherOnce()
    {
        ThreadSafeClassTests.SubscriberForm form = ThreadSafeClassTests.SubscriberForm.Start();
        IWSocketService.IWGetVariblesReceivedDelegate variables = form.OnSimple;
        IWSocketService.IWGetTableReceivedDelegate table = form.OnSimple;
        IWSocketService.IWMessageReceivedDelegate message = form.OnSimple;
        // Each delegate becomes a two-entry chain: the form's method, then a plain one, the same
        // shape as the event in the test above.
        variables += delegate { form.Calls.Add("plain"); };
        table += delegate { form.Calls.Add("plain"); };
        message += delegate { form.Calls.Add("plain"); };

        new IWRaiser().Raise(variables, table, message);
        form.Stop();

        // Three raises, each expected to record the form call and then plain: six entries in that
        // order.
        Assert.Equal(Enumerable.Repeat(new[] { "form on its thread", "plain" }, 3).SelectMany(c => c), form.Calls);
    }

    [Fact]
    public void SyncGetsReturnWhenNoHostListens()
    {
        // There is no Connect call and no host; IWSocketService2's get gives null and
        // IWSocketService's single get gives an empty string, and each must return within 20
        // seconds.
        Assert.Null(IWSocketServiceTests.Within(() => new IWSocketService2().IWGetVariables("a")));
        Assert.Equal("", IWSocketServiceTests.Within(() => new IWSocketService().IWGetVariable("a")));
    }

    [Fact]
    public void IWSocketService2GetsATableThatArrivesInSeveralPieces()
    {
        string folder = Path.Combine(Path.GetTempPath(), "iwtables");
        Directory.CreateDirectory(folder);
        // A table of 20000 items is large enough that, as the test name says, its reply arrives in
        // several pieces.
        File.WriteAllText(Path.Combine(folder, "Big.xml"), "<Table Name=\"Big\"><Property Name=\"N\" Style=\"2\">"
            + string.Concat(Enumerable.Range(1, 20000).Select(i => "<Item>" + i + "</Item>")) + "</Property></Table>");
        // Start returns only once port 750 accepts connections, the port the IW clients look for,
        // so the service is created while a host is running.
        System.Diagnostics.Process host = StandIns.Start("python3", "stubs/iwhost/iwhost.py " + folder, 750);
        try
        {
            // There is no explicit Connect call; the test expects IWGetTable to return the whole
            // table anyway.
            IWSocketService2 service = new IWSocketService2();
            DataTable table = IWSocketServiceTests.Within(() => service.IWGetTable("Big"));
            service.Disconnect();

            // The row count and the last row's N value together show that no piece was lost at the
            // end of the reply.
            Assert.Equal(20000, table.Rows.Count);
            Assert.Equal("20000", table.Rows[19999]["N"]);
        }
        finally
        {
            // Stopping the host in finally also runs when an assertion fails, so port 750 is free
            // for later tests.
            StandIns.Stop(host);
        }
    }

    /// <summary>
    /// Shared input for both message-format tests: a = 1 and b = 2, in that order.
    /// </summary>
    static readonly List<IWVariable> Variables = new List<IWVariable> { new IWVariable("a", "1"), new IWVariable("b", "2") };

    [Fact]
    public void IWSocketServiceBuildsAndParsesMessages()
    {
        IWSocketService service = new IWSocketService();

        // IWSocketService builds one Set from a list, with the /nr flag first and pairs separated
        // by comma and space, and builds a Get from a single variable.
        Assert.Equal("{Set /nr, a = 1, b = 2}", service.CreateSetMessage(Variables));
        Assert.Equal("{Get a}", service.CreateGetMessage(Variables[0]));
        List<IWVariable> parsed = service.ParseValueMessage("{Value a = 1, b = 2}");
        Assert.Equal(new[] { "a", "1", "b", "2" }, new[] { parsed[0].Name, parsed[0].Value, parsed[1].Name, parsed[1].Value });
        // A Value message with a name but no = yields no variables, and a message whose header is
        // not Value yields none either.
        Assert.Empty(service.ParseValueMessage("{Value a}"));
        Assert.Empty(service.ParseValueMessage("{Table a = 1}"));
        // ParseXMLMessage returns what follows the {XML name}[0] prefix, and an empty string when
        // the text has no such prefix.
        Assert.Equal("<T/>", service.ParseXMLMessage("{XML T}[0]<T/>"));
        Assert.Equal("", service.ParseXMLMessage("<T/>"));
        Assert.Equal("Value", service.GetMessageHeader("{Value a=1}"));
        // A space after the opening brace gives an empty header.
        Assert.Equal("", service.GetMessageHeader("{ Value}"));
    }

    [Fact]
    public void IWSocketService2BuildsAndParsesMessages()
    {
        IWSocketService2 service = new IWSocketService2();

        // IWSocketService2 swaps the shapes: it builds a Set from one variable and a Get from a
        // list joined with comma and space.
        Assert.Equal("{Set /nr, a = 1}", service.CreateSetMessage(Variables[0]));
        Assert.Equal("{Get a, b}", service.CreateGetMessage(Variables));
        // This parser also reads a pair written with no spaces around the equals sign.
        List<IWVariable> parsed = service.ParseValueMessage("{Value x=10}");
        Assert.Equal("x", parsed[0].Name);
        Assert.Equal("10", parsed[0].Value);
        Assert.Empty(service.ParseValueMessage("{Value}"));
        Assert.Equal("<T/>", service.ParseXMLMessage("{XML T}[0]<T/>"));
        Assert.Equal("Value", service.GetMessageHeader("{Value x=10}"));
    }

    [Fact]
    public void IWDictionaryAndIWVariable()
    {
        IWDictionary dictionary = new IWDictionary("a", "1", "b", "2");

        // SetCommand puts /nr after Set by default; passing true leaves that slot empty but keeps
        // the comma that follows it.
        Assert.Equal("{Set /nr, a = 1, b = 2}", dictionary.SetCommand());
        Assert.Equal("{Set , a = 1, b = 2}", dictionary.SetCommand(true));
        // An odd number of arguments throws a plain Exception with exactly this message.
        Assert.Equal("Variable pairing mismatch.", Assert.Throws<System.Exception>(() => new IWDictionary("a", "1", "b")).Message);

        IWVariable variable = new IWVariable("kept", "value");
        // Split on text with no equals sign leaves the name and value as they were, which Join
        // then shows.
        variable.Split("no equals sign");
        Assert.Equal("kept = value", variable.Join());
    }
}
