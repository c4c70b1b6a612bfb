using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DALVANIX.Server;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DALVANIX.Tests
{
    /// <summary>
    /// Starts the web API replacement in-process on a free loopback port with its seed data, then the
    /// app as the head starts it, and drives it with the typed commands a user types.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly Store Server = Store.Load(Path.Combine(AppContext.BaseDirectory, "data.json"));
        readonly WebApplication web;
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "dalvanix-" + Guid.NewGuid().ToString("N"));
        protected Phone.Phone Phone;
        protected string Screen;

        protected const string Member1 = "13800000001";

        /// <summary>Web calls, by the last part of their path (such as "SMSCode"), that fail as with no network.</summary>
        protected readonly ConcurrentDictionary<string, bool> Failing = new ConcurrentDictionary<string, bool>();

        /// <summary>Web calls that the server answers only after this many milliseconds, as over a slow network.</summary>
        protected readonly ConcurrentDictionary<string, int> Slow = new ConcurrentDictionary<string, int>();

        /// <summary>Every web call the server got, by the last part of its path.</summary>
        protected readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();

        protected AppTest()
        {
            web = Program.Build(new[] { "--urls", "http://127.0.0.1:0" }, Server);
            web.Use(async (context, next) =>
            {
                var call = context.Request.Path.Value.Split('/').Last();
                Calls.Enqueue(call);
                if (Slow.TryGetValue(call, out var ms)) await Task.Delay(ms);
                if (Failing.ContainsKey(call)) context.Response.StatusCode = 503;
                else await next();
            });
            web.StartAsync().Wait();
        }

        protected int CountOf(string call) => Calls.Count(c => c == call);

        protected string ServiceUrl => web.Urls.First() + "/";

        /// <summary>Starts the app; signed in as the given member when one is named.</summary>
        protected string Start(string loginId = null)
        {
            if (loginId != null)
            {
                Directory.CreateDirectory(DataFolder);
                File.WriteAllText(Path.Combine(DataFolder, "Auth.txt"), Server.SignIn(Server.Find("members", "LoginID", loginId)));
            }
            Phone = DALVANIX.Host.Program.Start(ServiceUrl, DataFolder);
            return Screen = Phone.Screen();
        }

        protected string Do(string command) => Screen = Phone.Do(command);

        /// <summary>The number of the first element on screen that is the text, else whose line holds it.</summary>
        protected int N(string text, int skip = 0)
        {
            Await(() => Screen.Contains(text));
            var lines = Screen.Split('\n').Select(l => Regex.Match(l.TrimEnd('\r'), @"^\s*(\d+)\. (.*)$")).Where(m => m.Success).ToList();
            var exact = lines.Where(m => m.Groups[2].Value == text).ToList();
            var numbers = (exact.Count > 0 ? exact : lines.Where(m => m.Groups[2].Value.Contains(text))).Select(m => int.Parse(m.Groups[1].Value)).ToList();
            Assert.True(numbers.Count > skip, $"no \"{text}\" on screen:\n{Screen}");
            return numbers[skip];
        }

        protected string Tap(string text, int skip = 0) => Do("tap " + N(text, skip));

        protected string Type(string placeholder, string text) => Do($"type {N(placeholder)} {text}");

        protected void AssertPage(string className)
        {
            Await(() => Screen.Contains("== DALVANIX.Modules." + className + " "));
            Assert.True(Screen.Contains("== DALVANIX.Modules." + className + " "), Screen);
        }

        /// <summary>On a detail page: like, dislike and collect, each counted at once.</summary>
        protected void LikeDislikeAndCollect()
        {
            Tap("<赞0>");
            AssertShows("<赞1>");
            Tap("<踩0>");
            AssertShows("<踩1>");
            Tap("<我要收藏>");
            AssertShows("toast: 收藏成功！");
        }

        /// <summary>Adds n copies of the original (else the collection's first item), each changed by the action.</summary>
        protected static void AddCopies(JsonArray items, int n, Action<JsonObject, int> change, JsonNode original = null)
        {
            for (int i = 0; i < n; i++)
            {
                var item = (JsonObject)(original ?? items[0]).DeepClone();
                change(item, i);
                items.Add(item);
            }
        }

        /// <summary>Adds a third banner to the category, its image address mistyped (a port that is not a number).</summary>
        protected void AddBannerWithABadAddress(string categoryId)
        {
            var banner = (JsonObject)Server["banners"].First(b => b["CategoryID"].ToString() == categoryId).DeepClone();
            banner["BannerImage"] = "http://www.org-site.example:80a/banner.jpg";
            banner["SortID"] = 3;
            Server["banners"].Add(banner);
        }

        /// <summary>Scrolls the list to its end twice while the next page is still on its way.</summary>
        protected void MoreTwice(string call)
        {
            Slow[call] = 1000;
            var first = Task.Run(() => Phone.Do("more"));
            Thread.Sleep(300);
            Do("more");
            first.Wait();
            Slow.TryRemove(call, out _);
        }

        /// <summary>Taps the row, then the action on the page it opens while that page's data is still on its way.</summary>
        protected void TapWhileLoading(string row, string call, string action)
        {
            Slow[call] = 1500;
            var open = Task.Run(() => Phone.Do("tap " + N(row)));
            Thread.Sleep(500);
            Screen = Phone.Screen();
            Tap(action);
            Screen = open.Result + Screen;
            Slow.TryRemove(call, out _);
        }

        /// <summary>Removes the saved sign-in, so the next start is signed out.</summary>
        protected void ForgetSignIn() => File.Delete(Path.Combine(DataFolder, "Auth.txt"));

        protected void AssertShows(string text)
        {
            Await(() => Screen.Contains(text));
            Assert.True(Screen.Contains(text), $"\"{text}\" not on screen:\n{Screen}");
        }

        /// <summary>A slow machine may still be loading: the screen is read again for a while until the condition holds.</summary>
        void Await(Func<bool> condition)
        {
            for (int i = 0; i < 50 && !condition(); i++)
            {
                System.Threading.Thread.Sleep(200);
                Screen = Screen.Substring(0, Screen.IndexOf("== ")) + Phone.Screen();
            }
        }

        protected void AssertNotShows(string text) => Assert.False(Screen.Contains(text), $"\"{text}\" on screen:\n{Screen}");

        public void Dispose()
        {
            web.StopAsync().Wait();
            // Releases the server's file watchers too, of which a user may hold only so many.
            web.DisposeAsync().AsTask().Wait();
        }
    }
}
