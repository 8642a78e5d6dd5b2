/*
 * Checks EventDispatcher: listeners with zero to three typed arguments keyed by event name, order
 * after a repeated add, and currentTarget during a dispatch. It also checks removal of one or all
 * listeners and the static SDispatcher.
 */
using System.Collections.Generic;
using Valvobex.events;
using Xunit;

namespace Valvobex.Tests
{
    // J9 events
    public class EventsTests
    {
        [Fact]
        public void dispatchesToListenersWithUpToThreeArguments()
        {
            EventDispatcher ed = new EventDispatcher();
            List<string> got = new List<string>();
            EventDispatcher target = null;
            EventDispatcher.Callback first = () => { got.Add("first"); target = UEvent.currentTarget; };
            EventDispatcher.Callback second = () => got.Add("second");
            EventDispatcher.Callback<int> one = a => got.Add("one " + a);
            EventDispatcher.Callback<int, string> two = (a, b) => got.Add("two " + a + b);
            EventDispatcher.Callback<int, string, bool> three = (a, b, c) => got.Add("three " + a + b + c);
            ed.addEventListener("e0", first);
            ed.addEventListener("e0", second);
            // Adding first again does not duplicate it: e0 runs second and then first, each once,
            // so the re-add moves first to the end.
            ed.addEventListener("e0", first);
            ed.addEventListener("e1", one);
            ed.addEventListener("e2", two);
            ed.addEventListener("e3", three);

            ed.dispatchEvent("e0");
            ed.dispatchEvent("e1", 1);
            ed.dispatchEvent("e2", 2, "b");
            ed.dispatchEvent("e3", 3, "c", true);
            // An event with no listeners dispatches without effect.
            ed.dispatchEvent("none");
            Assert.Equal(new[] { "second", "first", "one 1", "two 2b", "three 3cTrue" }, got);
            Assert.Same(ed, target);
            // currentTarget is the dispatcher inside a listener and null once dispatchEvent
            // returns.
            Assert.Null(UEvent.currentTarget);

            Assert.True(ed.hasEventListener("e0"));
            Assert.True(ed.hasEventListener("e1", one));
            ed.removeEventListener("e0", second);
            Assert.False(ed.hasEventListener("e0", second));
            // Clears every event name, not just one.
            ed.removeAllEventListener();
            Assert.False(ed.hasEventListener("e3"));
            got.Clear();
            ed.dispatchEvent("e0");
            Assert.Empty(got);

            int global = 0;
            EventDispatcher.Callback<int> onGlobal = n => global += n;
            // Called on the type with no instance; the listener gets the int passed to
            // dispatchEvent.
            SDispatcher.addEventListener("events_test", onGlobal);
            SDispatcher.dispatchEvent("events_test", 4);
            Assert.Equal(4, global);
        }

        [Fact]
        public void hasNoListenerOnceItsOnlyOneIsRemoved()
        {
            EventDispatcher ed = new EventDispatcher();
            EventDispatcher.Callback only = () => { };
            ed.addEventListener("evt", only);
            ed.removeEventListener("evt", only);
            // Removing the only listener leaves the name with none, and adding it again makes it
            // count once more.
            Assert.False(ed.hasEventListener("evt"));
            ed.addEventListener("evt", only);
            Assert.True(ed.hasEventListener("evt"));
        }
    }
}
