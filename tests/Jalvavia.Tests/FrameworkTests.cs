using System;
using System.Collections.Generic;
using System.IO;
using Teldelix.Core;
using Teldelix.Core.Internationalization;
using Teldelix.Core.Events;
using Teldelix.Core.Flow;
using Teldelix.Core.Serialization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalvavia.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// Logs its name with the first argument it was given, then marks itself failed or
        /// completed. Fails is public so a test can change the outcome before the flow runs again.
        /// </summary>
        private sealed class RecordingStep : FlowStep
        {
            private readonly List<string> _log;
            private readonly string _name;
            public bool Fails;

            public RecordingStep(List<string> log, string name, bool fails)
            {
                _log = log;
                _name = name;
                Fails = fails;
            }

            public override void Execute(params object[] data)
            {
                // Indexes data[0], so the flow must be executed with at least one argument; the
                // log shows the flow passes its own arguments through ("a:x").
                _log.Add(_name + ":" + data[0]);
                if (Fails)
                {
                    MarkAsFailed();
                }
                else
                {
                    MarkAsCompleted();
                }
            }
        }

        [Fact]
        public void FlowRunsStepsInOrderAndAFailingStepFailsTheFlow()
        {
            List<string> log = new List<string>();
            List<float> progress = new List<float>();
            FlowController flow = new FlowController();
            flow.AddStep(new RecordingStep(log, "a", false));
            flow.AddStep(new RecordingStep(log, "b", false));
            flow.ProgressUpdated += progress.Add;
            bool completed = false;
            flow.Completed += () => completed = true;
            flow.Execute("x");
            Assert.True(completed);
            Assert.Equal(new[] { "a:x", "b:x" }, log);
            // Two steps give progress 0/2 before the first step and then 1/2 and 2/2 after each
            // one completes.
            Assert.Equal(new[] { 0f, 0.5f, 1f }, progress);

            log.Clear();
            FlowController failing = new FlowController();
            RecordingStep first = new RecordingStep(log, "a", true);
            failing.AddStep(first);
            failing.AddStep(new RecordingStep(log, "b", false));
            bool failed = false;
            failing.Failed += () => failed = true;
            failing.Execute(1);
            Assert.True(failed);
            Assert.False(failing.HasCompleted);
            // The failed first step stops the flow, so step "b" never logs.
            Assert.Equal(new[] { "a:1" }, log);

            // After Reset the flow runs again, each step once, and completes.
            first.Fails = false;
            failing.Reset();
            failing.Execute(2);
            Assert.True(failing.HasCompleted);
            // The log still holds "a:1" from the failed run; Reset lets both steps run again with
            // the new argument.
            Assert.Equal(new[] { "a:1", "a:2", "b:2" }, log);
        }

        [Fact]
        public void EventsAreListenedToWithEachParameterTypeAndSceneEventsAreFlushed()
        {
            List<string> seen = new List<string>();
            EventObject global = EventManager.RegisterEvent("Global Test", EventManager.EventScope.Global);
            // Adding a listener to an unregistered name makes a scene event, and the padded name
            // is found again as "Scene Test". The flush below removes it, which shows it was
            // scene-scoped.
            EventManager.AddListener(" Scene Test ", p => seen.Add(p.HasValue ? p.Value.Type + "=" + p.Value : "none"));
            global.Add(p => seen.Add("global " + p.Value.Object));
            EventManager.AddListener("Global Test", p => seen.Add("listener"));

            EventObject scene = EventManager.Get("Scene Test");
            scene.Call(new EventObjectParameter(true));
            scene.Call(new EventObjectParameter("text"));
            scene.Call(new EventObjectParameter(7));
            scene.Call(new EventObjectParameter(1.5f));
            scene.Call();
            EventManager.Get("Global Test").Call(new EventObjectParameter((object)"obj"));
            // The type names are Boolean, String, Integer and Float, and a call with no parameter
            // gives the listener no value. The global event's listeners run in the order they were
            // added.
            Assert.Equal(new[] { "Boolean=True", "String=text", "Integer=7", "Float=1.5", "none", "global obj", "listener" }, seen);

            EventManager.Flush(EventManager.EventScope.Scene);
            Assert.Null(EventManager.Get("Scene Test"));
            // A scene flush leaves global events in place as the same instance.
            Assert.Same(global, EventManager.Get("Global Test"));
        }

        public class Sample
        {
            public string Name;
            public int Count;
        }

        [Fact]
        public void XmlRoundTripAndValidity()
        {
            string xml = XmlSerializer.Serialize(new Sample { Name = "n", Count = 2 });
            Sample back = XmlSerializer.Deserialize<Sample>(xml);
            Assert.Equal("n", back.Name);
            Assert.Equal(2, back.Count);
            // Deserializing XML with another root gives null instead of throwing.
            Assert.Null(XmlSerializer.Deserialize<Sample>("<Other/>"));
            Assert.True(XmlSerializer.IsValidXml(xml));
            Assert.False(XmlSerializer.IsValidXml(""));
        }

        [Fact]
        public void InternationalizationReplacesTokensAndMarksMissingKeys()
        {
            // Unload clears texts left by earlier tests in the static table.
            Internationalization.Unload();
            Internationalization.AddText("Found", "Found $count$ of $total$");
            // Keys match without regard to case, and the first text added for a key is kept, so
            // "ignored" never shows.
            Internationalization.AddText("found", "ignored");
            // Each $name$ token is replaced by its pair's value.
            Assert.Equal("Found 3 of 5", Internationalization.Translate("FOUND", new[] { new TokenValuePair("count", "3"), new TokenValuePair("total", "5") }));
            // A missing key comes back wrapped in percent signs, and a null key as %NULL_KEY%.
            Assert.Equal("%title%", Internationalization.Translate("title"));
            Assert.Equal("%NULL_KEY%", Internationalization.Translate(null));
        }

        [Fact]
        public void ALoggerLevelThatIsDisabledIsNotWritten()
        {
            // Console output is captured to check what the logger writes. The finally block
            // restores the console and the Warning level so later tests are not affected.
            TextWriter console = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                Logger.SetLevelEnabled(LogLevel.Warning, false);
                Logger.Log(LogLevel.Warning, "hidden {0}", 1);
                Logger.Log(LogLevel.Error, "shown {0}", 2);
            }
            finally
            {
                Logger.SetLevelEnabled(LogLevel.Warning, true);
                Console.SetOut(console);
            }
            // Only the enabled Error line is written, in the form "Error: [Error] - message".
            Assert.Equal("Error: [Error] - shown 2" + Environment.NewLine, printed.ToString());
        }
    }
}
