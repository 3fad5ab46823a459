/*
 * Tests the utility helpers against real temp folders and small hand-built inputs. Zip compression
 * is checked by a round trip and by a crafted archive that must not write outside its target.
 * XPathManager is checked on reading from a file and from a stream, and on rejecting a DOCTYPE.
 * SerialActionExecutor is checked on ordering, on cancelling, and on surviving a throwing action.
 * Both state machine bases are driven through tiny subclasses defined here, so each step's output
 * can be traced by hand.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Core.Framework.GenericStateMachine;
using Core.Framework.Threading;
using Core.Framework.Utility;
using Ionic.Zip;
using Xunit;

namespace Melvilix.Tests.Core
{
    public class UtilityTests
    {
        /// <summary>
        /// Gives every test its own folder under a random name in the temp path, so tests can't see
        /// each other's files; nothing here deletes these folders afterwards.
        /// </summary>
        static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void CompressThenDecompressGivesTheFilesBack()
        {
            var source = NewDir();
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
            File.WriteAllBytes(Path.Combine(source, "sub", "b.bin"), new byte[] { 1, 2, 3, 250 });
            var zip = Path.Combine(NewDir(), "pack.zip");
            // The "out" folder is not created beforehand, so Decompress has to create the target
            // itself.
            var target = Path.Combine(NewDir(), "out");

            Utilits.Compress(source, zip);
            Utilits.Decompress(zip, target);

            Assert.Equal("alpha", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal(new byte[] { 1, 2, 3, 250 }, File.ReadAllBytes(Path.Combine(target, "sub", "b.bin")));
        }

        [Fact]
        public void DecompressRefusesAnEntryOutsideTheTargetFolder()
        {
            var root = NewDir();
            var zipPath = Path.Combine(root, "evil.zip");
            using (var zip = new ZipFile())
            {
                // An entry named "../evil.txt" resolves to root, one level above the "out" target,
                // so the check below looks exactly where an unchecked extraction would have
                // written.
                zip.AddEntry("../evil.txt", "x");
                zip.Save(zipPath);
            }
            var target = Path.Combine(root, "out");

            Assert.Throws<InvalidDataException>(() => Utilits.Decompress(zipPath, target));
            Assert.False(File.Exists(Path.Combine(root, "evil.txt")));
        }

        [Fact]
        public void XPathManagerReadsFromFileAndStream()
        {
            const string xml = "<update type=\"7\"><file>a.hex</file><file>b.hex</file></update>";
            var path = Path.Combine(NewDir(), "u.xml");
            File.WriteAllText(path, xml);

            var fromFile = new XPathManager(path);
            Assert.Equal("7", fromFile.GetData("//update/@type"));
            // GetAllData yields one object per matching node in document order, so the two file
            // names come back as "a.hex" then "b.hex".
            Assert.Equal(new object[] { "a.hex", "b.hex" }, fromFile.GetAllData("//file").ToArray());
            Assert.Null(fromFile.GetData("//missing"));
            // A malformed expression such as "//[" is expected to give an empty result instead of
            // throwing.
            Assert.Empty(fromFile.GetAllData("//["));

            // XPath positions start at 1, so "//file[2]" picks the second file element, "b.hex".
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
                Assert.Equal("b.hex", new XPathManager(stream).GetData<string>("//file[2]"));
        }

        [Fact]
        public void XPathManagerRejectsADoctype()
        {
            var path = Path.Combine(NewDir(), "d.xml");
            // The inline DTD declares an entity that the body uses, so construction must fail
            // before any entity can be expanded.
            File.WriteAllText(path, "<!DOCTYPE a [<!ENTITY e \"x\">]><a>&e;</a>");
            Assert.Throws<System.Xml.XmlException>(() => new XPathManager(path));
        }

        [Fact]
        public void RawByteToBitmapTakesTheGivenSize()
        {
            // The payload length is the product of the three size arguments, 4 * 2 * 2 = 16 bytes.
            var payload = Enumerable.Range(1, 4 * 2 * 2).Select(b => (byte)b).ToArray();

            using (var bitmap = Utilits.RawByteToBitmap(payload, 4, 2, 2))
                Assert.Equal(new System.Drawing.Size(4, 2), bitmap.Size);
        }

        [Fact]
        public void SerialActionExecutorRunsInOrderAndCancelDropsTheQueue()
        {
            var executor = new SerialActionExecutor<int>();
            var done = new ConcurrentQueue<int>();
            // The countdown starts at 5, so Wait returns true only once all five actions have
            // signalled.
            var all = new CountdownEvent(5);
            for (int i = 0; i < 5; i++)
                executor.EnqueueAction(x => { Thread.Sleep(5); done.Enqueue(x); all.Signal(); }, i);
            Assert.True(all.Wait(5000));
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, done.ToArray());

            var stopped = new SerialActionExecutor<int>();
            var started = new ManualResetEventSlim();
            var gate = new ManualResetEventSlim();
            var ran = new ConcurrentQueue<int>();
            // The first action signals started and then blocks on gate, so actions 1 and 2 are
            // still queued when Cancel is called.
            stopped.EnqueueAction(x => { started.Set(); gate.Wait(5000); ran.Enqueue(x); }, 0);
            stopped.EnqueueAction(x => ran.Enqueue(x), 1);
            stopped.EnqueueAction(x => ran.Enqueue(x), 2);
            Assert.True(started.Wait(5000));
            stopped.Cancel();
            gate.Set();
            // The fixed pause gives any dropped action time to run; only action 0 may have
            // recorded itself.
            Thread.Sleep(200);
            Assert.Equal(new[] { 0 }, ran.ToArray());
            var afterCancel = new ManualResetEventSlim();
            // The executor still takes new work after Cancel, and that work runs.
            stopped.EnqueueAction(x => afterCancel.Set(), 3);
            Assert.True(afterCancel.Wait(5000));

            // A throwing action does not stop the queue, and an action queued while the last one
            // runs waits for it.
            var serial = new SerialActionExecutor<int>();
            int running = 0, overlaps = 0;
            var secondStarted = new ManualResetEventSlim();
            var last = new ManualResetEventSlim();
            serial.EnqueueAction(x => { throw new InvalidOperationException(); }, 0);
            Action<int> work = x =>
            {
                // running counts how many bodies are active at once; any value above 1 bumps
                // overlaps, which must stay 0.
                if (Interlocked.Increment(ref running) > 1) Interlocked.Increment(ref overlaps);
                secondStarted.Set();
                Thread.Sleep(100);
                Interlocked.Decrement(ref running);
                if (x == 2) last.Set();
            };
            serial.EnqueueAction(work, 1);
            Assert.True(secondStarted.Wait(5000));
            // This is queued while action 1 is still inside its 100 ms sleep, so it must wait for
            // action 1 to finish.
            serial.EnqueueAction(work, 2);
            Assert.True(last.Wait(5000));
            Assert.Equal(0, overlaps);
        }

        /// <summary>
        /// Writes its output string followed by the input and moves to the given next state; with a
        /// null next it points back to itself and repeats.
        /// </summary>
        class Step : State
        {
            readonly string m_output;
            readonly State m_next;
            public Step(string output, State next) { m_output = output; m_next = next; }
            public override void Handle(IContext context)
            {
                context.Output = m_output + context.Input;
                context.Next = m_next ?? this;
            }
        }

        /// <summary>
        /// Sets neither Output nor Next; the test expects the machine to answer null and enter
        /// State.Error after this state.
        /// </summary>
        class Stop : State
        {
            public override void Handle(IContext context) { }
        }

        class TextMachine : Machine<string, string>
        {
            public TextMachine(State initial) : base(initial) { }
            public override object GetResult(string input) { return Process(input); }
        }

        [Fact]
        public void MachineStepsThroughItsStatesAndStaysInErrorOnceAStateSetsNoNext()
        {
            // Trace: "1" runs Step a and gives "a1", then moves to Step b; "2" gives "b2" and
            // moves to Stop; "3" gives null and Error; Error holds for "4"; Reset returns to Step
            // a, so "5" gives "a5".
            var machine = new TextMachine(new Step("a", new Step("b", new Stop())));
            Assert.Equal("a1", machine.Process("1"));
            Assert.Equal("b2", machine.Process("2"));
            Assert.Null(machine.Process("3"));
            Assert.Same(State.Error, machine.Current);
            Assert.Null(machine.Process("4"));
            Assert.Same(State.Error, machine.Current);
            machine.Reset();
            Assert.Equal("a5", machine.Process("5"));
        }

        class Queue : GenericStateMachine<string, bool>
        {
            public Queue(Action<string> execute, System.Action complete, params string[] messages) : base(execute, complete)
            {
                foreach (var m in messages) Messages.Add(m);
            }
            /// <summary>
            /// Start sends the first message itself and records it in m_Request; the Next calls on
            /// the base send the remaining messages.
            /// </summary>
            public override void Start() { m_Request = Messages.First(); Execute(m_Request); }
            public override bool Contains(Func<string, bool> predicate) { return Messages.Any(predicate); }
            public override GenericStateMachineCondition ProcessResult(bool ok) { return GenericStateMachineCondition.Idle; }
        }

        [Fact]
        public void StateMachineSendsItsMessagesInOrderThenFinishes()
        {
            var sent = new List<string>();
            var completed = 0;
            // sent.Add is the execute callback, so sent records every message in the order it went
            // out; the lambda counts the calls to complete.
            var queue = new Queue(sent.Add, () => completed++, "a", "b", "c");
            queue.Start();
            queue.Next();
            queue.Next();
            Assert.Equal(new[] { "a", "b", "c" }, sent);
            Assert.Equal(1, queue.Count);
            // Next has no message left after "c" and throws; completion comes only through Finish,
            // which must call complete exactly once.
            Assert.Throws<InvalidOperationException>(() => queue.Next());
            queue.Finish();
            Assert.Equal(1, completed);
        }
    }
}
