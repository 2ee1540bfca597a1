/*
 * Starts MotionLibraryRuntime in the test player and inspects its internal classes by reflection.
 * Get asks DependencyInitializer.Get(Type) for the instance the container holds for a type.
 * Serialize sets private fields as the scene file would, before the runtime's first frame runs.
 * Outgoing requests follow UnityEngine.StandIn.WebRedirect.Host: either a closed port on this
 * machine, so loads fail and are logged, or a LocalHttpServer that gives scripted JSON answers.
 * Each test clears that host in finally, so no redirect carries over to later tests.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Jalvorix.Smartsuit.Studio;
using Newtonsoft.Json.Linq;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime;
using Studio.Scripts.MotionLibrary.ForRuntime.Runtime.DataSources;
using Studio.Scripts.MotionLibrary.Functions;
using Studio.Scripts.Runtime.Common.Variables.Variables;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Studio.Tests.MotionLibrary
{
    [Collection("Player")]
    public class MotionLibraryStartTests
    {
        /// <summary>
        /// Includes non-public members so private fields and properties are found.
        /// </summary>
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Assembly Program = typeof(MotionLibraryRuntime).Assembly;

        // The container and its classes are internal to the program; the test reaches them by name.
        static Type Internal(string name)
        {
            // With throwOnError true, a wrong name fails at once instead of returning null.
            return Program.GetType("Jalvorix.MotionLibrary." + name, true);
        }

        static object Get(Type type)
        {
            // Get is static, so it is invoked with a null target; it returns null for a type the
            // container does not hold, as the end of the first test checks.
            return Internal("DependencyInitializer").GetMethod("Get", new[] { typeof(Type) }).Invoke(null, new object[] { type });
        }

        static object Read(object target, string property)
        {
            return target.GetType().GetProperty(property, Members).GetValue(target);
        }

        // Sets a serialized field as the scene file does.
        static void Serialize(object target, string field, object value)
        {
            target.GetType().GetField(field, Members).SetValue(target, value);
        }

        static T Asset<T>() where T : ScriptableObject
        {
            return ScriptableObject.CreateInstance<T>();
        }

        // Signed in with a team, the runtime starts the container and every initializer; the
        // gateway and the search service are not on this machine, so the loads go out and a search
        // ends in the logged error, with no results.
        [Fact]
        public void SignedInRuntimeStartsTheLibraryAndASearchEndsInTheErrorState()
        {
            Player.Reset();
            var logs = new List<string>();
            Application.LogCallback collect = (message, trace, type) => logs.Add(type + ": " + message);
            Application.logMessageReceived += collect;
            // The gateway the code names is pointed at a closed port on this machine.
            UnityEngine.StandIn.WebRedirect.Host = "127.0.0.1:9";
            try
            {
                Asset<UserSessionVariable>().Value = new UserSession { idToken = "id-token" };
                var team = Asset<StringAlwaysRaiseVariable>();
                team.Value = "team-1";

                var parameters = Asset<SearchParametersVariable>();
                parameters.Value = new SearchParameters();
                var search = Asset<MotionLibrarySearchFunctions>();
                Serialize(search, "_parameters", parameters);
                Serialize(search, "publisher", ScriptableObject.CreateInstance("PublisherVariable"));
                var cart = Asset<CartFunctions>();
                var orders = Asset<OrderFunctions>();
                Serialize(orders, "_teamId", team);
                var import = Asset<MotionLibraryImportFunctions>();
                // One null entry is put in the pending-imports list, and the runtime's start must
                // leave it empty.
                var importing = (IList)import.GetType().GetField("_importingClips", Members).GetValue(import);
                importing.Add(null);
                Serialize(import, "_selectedClips", ScriptableObject.CreateInstance("MotionLibraryClipDataSource"));

                var runtime = new GameObject("MotionLibrary").AddComponent<MotionLibraryRuntime>();
                Serialize(runtime, "_teamId", team);
                Serialize(runtime, "_initializers", new List<IInit> { search, cart, orders, import });
                Player.RunFrames(3);

                var state = Get(Internal("MotionLibraryStateStore"));
                Assert.NotNull(state);
                // Env must be one instance, registered both under its class and under its
                // interface.
                Assert.Same(Get(Internal("Env")), Get(Internal("IMotionLibraryEnvironment")));
                Assert.IsType(Internal("ServerFetchController"), Get(Internal("IFetchController")));
                foreach (var name in new[] { "AlgoliaConnection", "ApiController", "SearchController", "SelectClipController" })
                {
                    var controller = Get(Internal(name));
                    foreach (var property in controller.GetType().GetProperties(Members))
                    {
                        // Every property marked MotionLibraryInject, inherited marks included,
                        // must be filled with the very instance the container holds for that
                        // property's type.
                        if (property.IsDefined(Internal("MotionLibraryInject"), true))
                        {
                            Assert.NotNull(property.GetValue(controller));
                            Assert.Same(Get(property.PropertyType), property.GetValue(controller));
                        }
                    }
                }

                Assert.NotNull(search.LastCategorySelection);
                // These log lines show that the organization, cart and entitlement loads went out
                // and failed against the closed port.
                Assert.Contains(logs, l => l.Contains("listOrganizations"));
                Assert.Contains(logs, l => l.Contains("getActiveCart"));
                Assert.Contains(logs, l => l.Contains("listTeamItemEntitlements"));
                Assert.Empty(importing);

                search.Search();
                Assert.Contains("Error: Search result is unexpectedly null", logs);
                // After the failed search, the store's SearchState must not be Ready.
                Assert.False((bool)Read(Read(Read(state, "Data"), "SearchState"), "Ready"));

                // Destroying the runtime takes effect after a tick, and then the container no
                // longer holds the state store.
                UnityEngine.Object.Destroy(runtime.gameObject);
                Player.Tick();
                Assert.Null(Get(Internal("MotionLibraryStateStore")));
            }
            finally
            {
                UnityEngine.StandIn.WebRedirect.Host = null;
                Application.logMessageReceived -= collect;
            }
        }

        // Starts the runtime signed in with a team and no initializers; the CDN and gateway the
        // code names are pointed at a closed port on this machine.
        static MotionLibraryRuntime StartRuntime()
        {
            Player.Reset();
            UnityEngine.StandIn.WebRedirect.Host = "127.0.0.1:9";
            Asset<UserSessionVariable>().Value = new UserSession { idToken = "id-token" };
            var team = Asset<StringAlwaysRaiseVariable>();
            team.Value = "team-1";
            var runtime = new GameObject("MotionLibrary").AddComponent<MotionLibraryRuntime>();
            Serialize(runtime, "_teamId", team);
            Serialize(runtime, "_initializers", new List<IInit>());
            Player.RunFrames(2);
            return runtime;
        }

        /// <summary>
        /// Adapts a plain Action to the two-argument callback GetPreviewClip expects; its generic
        /// type is built from that parameter's type below.
        /// </summary>
        static Action<A, B> Answer<A, B>(Action done)
        {
            return (a, b) => done();
        }

        // A clip's preview that fails to download still answers the caller, and the clip then
        // reports its preview progress as done.
        [Fact]
        public void AFailedPreviewDownloadAnswersAndReportsDone()
        {
            var runtime = StartRuntime();
            try
            {
                var clip = Activator.CreateInstance(Internal("MotionLibraryClip"), Members, null, new object[] { JObject.Parse(
                    "{\"objectID\":\"clip-1\",\"title\":\"Walk\",\"organization\":\"org-1\",\"fps\":30,\"price_usd\":0,\"price_eur\":0,\"price_category\":\"FREE\"}"), true }, null);
                var getPreview = clip.GetType().GetMethod("GetPreviewClip");
                // The first parameter's generic arguments supply A and B for Answer.
                var types = getPreview.GetParameters()[0].ParameterType.GetGenericArguments();
                int answers = 0;
                var onDone = typeof(MotionLibraryStartTests).GetMethod(nameof(Answer), BindingFlags.Static | BindingFlags.NonPublic)
                    .MakeGenericMethod(types).Invoke(null, new object[] { (Action)(() => answers++) });
                getPreview.Invoke(clip, new[] { onDone });
                // Polls for up to 400 ticks with 5 ms sleeps, about two seconds of wall time, and
                // stops at the first answer, because the download finishes outside the test's own
                // calls.
                for (int i = 0; i < 400 && answers == 0; i++)
                {
                    Player.Tick(0.02f);
                    Thread.Sleep(5);
                }

                Assert.Equal(1, answers);
                // Even after the failed download, PreviewProgress must read 1.
                Assert.Equal(1f, (float)Read(clip, "PreviewProgress"));
            }
            finally
            {
                UnityEngine.Object.Destroy(runtime.gameObject);
                Player.Tick();
                UnityEngine.StandIn.WebRedirect.Host = null;
            }
        }

        // A task run on the library's main thread that posts another task: each runs once.
        [Fact]
        public void AMainThreadTaskThatPostsAnotherRunsEachOnce()
        {
            var runtime = StartRuntime();
            try
            {
                var mainThread = Get(Internal("MainThread"));
                var post = mainThread.GetType().GetMethod("AddTaskToMainThread");
                int first = 0, second = 0;
                // The first task posts the second while it runs, so the three frames must run each
                // task exactly once: the second is not lost, and the first is not repeated.
                post.Invoke(mainThread, new object[] { (Action)(() =>
                {
                    first++;
                    post.Invoke(mainThread, new object[] { (Action)(() => second++) });
                }) });
                Player.RunFrames(3);

                Assert.Equal(1, first);
                Assert.Equal(1, second);
            }
            finally
            {
                UnityEngine.Object.Destroy(runtime.gameObject);
                Player.Tick();
                UnityEngine.StandIn.WebRedirect.Host = null;
            }
        }

        // The search panel's category list opens after the library has read the categories: it
        // shows them at once, not only once they change again.
        [Fact]
        public void CategoryListOpenedAfterTheCategoriesAreReadShowsThem()
        {
            StartRuntime();
            try
            {
                var categories = (MotionLibrarySearchCategoryDataSource)Read(Read(Read(Get(Internal("MotionLibraryStateStore")), "Data"), "SearchState"), "Categories");
                // The category is added before the panel exists, so the panel must read the
                // current list when it opens rather than wait for a change.
                categories.Add(new Jalvorix.MotionLibrary.SearchCategory { Name = "Dance", SubCategories = new List<string>() });

                var panel = new GameObject("Categories");
                panel.SetActive(false);
                var list = panel.AddComponent<ExposeMotionLibrarySearchCategoriesDataSource>();
                var shown = Asset<MotionLibrarySearchCategoryDataSource>();
                // GetField does not return a base class's private instance fields from the derived
                // type, so the lookup goes through the generic base class.
                typeof(ExposeDataSourceBase<Jalvorix.MotionLibrary.SearchCategory>).GetField("localSource", Members).SetValue(list, shown);
                panel.SetActive(true);
                Player.RunFrames(2);

                Assert.Equal(new[] { "Dance" }, shown.DataList.Select(c => c.Name));
            }
            finally
            {
                // This runtime is not destroyed here; Player.Reset clears the scene instead.
                UnityEngine.StandIn.WebRedirect.Host = null;
                Player.Reset();
            }
        }

        // Signed in with a team, the cart's start asks the gateway for the team's balance: the
        // request carries the team under the name its query declares, $team_id.
        [Fact]
        public void TeamBalanceRequestCarriesTheTeamUnderTheDeclaredVariable()
        {
            Player.Reset();
            var bodies = new ConcurrentQueue<string>();
            // The server answers the cart query with an empty cart and every other request with a
            // balance of -1250.
            using var gateway = new LocalHttpServer(ctx =>
            {
                var body = LocalHttpServer.Body(ctx);
                bodies.Enqueue(body);
                LocalHttpServer.Reply(ctx, body.Contains("getActiveCart")
                    ? "{\"data\":{\"getActiveCart\":{\"cart_id\":\"cart-1\",\"item_lines\":[]}}}"
                    : "{\"data\":{\"getTeamAccountBalance\":-1250}}");
            });
            UnityEngine.StandIn.WebRedirect.Host = gateway.Url;
            try
            {
                Asset<UserSessionVariable>().Value = new UserSession { idToken = "id-token" };
                var team = Asset<StringAlwaysRaiseVariable>();
                team.Value = "team-1";
                var cart = Asset<CartFunctions>();
                var items = Asset<MotionLibraryCartItemDataSource>();
                Serialize(cart, "_selectedTeam", team);
                Serialize(cart, "_cart", items);

                var runtime = new GameObject("MotionLibrary").AddComponent<MotionLibraryRuntime>();
                Serialize(runtime, "_teamId", team);
                Serialize(runtime, "_initializers", new List<IInit> { cart });
                // Polls until the balance is no longer 0, for at most 400 ticks.
                for (int i = 0; i < 400 && items.CurrentBalance == 0; i++)
                {
                    Player.Tick(0.02f);
                    Thread.Sleep(5);
                }

                // Exactly one request asks for the balance.
                var balance = Assert.Single(bodies, b => b.Contains("getTeamAccountBalance"));
                Assert.Contains("\"variables\":{\"team_id\":\"team-1\"}", balance);
                // The reply's -1250 must come out as a balance of 12.5.
                Assert.Equal(12.5f, items.CurrentBalance);
            }
            finally
            {
                UnityEngine.StandIn.WebRedirect.Host = null;
            }
        }
    }
}
