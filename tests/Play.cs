using System.Collections.Generic;
using System.IO;
using BrateRex.Example;
using BrateRex.Loot;
using TMPro;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrateRex.Tests
{
    /// <summary>A player's session through the example's scenes, with look-ups for the asserts.</summary>
    internal sealed class Play
    {
        /// <summary>
        /// Session output is thrown away; RuleTests passes a writer to check it.
        /// </summary>
        private readonly Session _session = new Session(TextWriter.Null);

        public Play(bool inGame = true)
        {
            _session.Start();
            if (inGame)
                Do("click StartButton");
        }

        public Play Do(params string[] lines)
        {
            foreach (string line in lines)
                _session.Run(line);
            return this;
        }

        public static GameObject Find(string name) => Session.Find(name);

        public static T Get<T>(string name) where T : Component => Find(name).GetComponent<T>();

        public static string Text(string name) => Get<TextMeshProUGUI>(name).text;

        public static CoinCounter Counter => Get<CoinCounter>("CoinCounter");

        public static List<GameObject> All(string name) => Session.All(name);

        public static List<GameObject> Knights() => All("Knight(Clone)");

        /// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
        public Play Until(System.Func<bool> condition, float seconds)
        {
            // The cap counts 60 frames for each second asked, e.g. 5 s allows 300 frames.
            for (int i = 0; i < seconds * 60 && !condition(); i++)
                Host.Frame(Session.FrameSeconds);
            // Rechecked so that a timeout fails the test instead of returning quietly.
            Assert.True(condition(), "condition not reached in time");
            return this;
        }

        /// <summary>Collects coins with the cursor over the knights' line until the gold reaches the amount.</summary>
        public Play EarnGold(int amount)
        {
            Do("mouse 3 1");
            // The cursor moves off the coins afterwards, so later hovers and clicks start clear of
            // them.
            return Until(() => Counter.Count >= amount, 50f).Do("mouse 0 -4");
        }

        public static float ScaleOf(string name) => Find(name).transform.localScale.x;
    }
}
