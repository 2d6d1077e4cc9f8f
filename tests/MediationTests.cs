/*
 * Builds a Hex4Context through TestContextView and lets its async init command bind the mediator
 * mapping and cache, route MediateViewSignal to MediateView, and map ITestView to TestMediator.
 * The test then dispatches that signal with a TestView. It checks that the mapped mediator is
 * created holding the view and can be found in the cache. It also checks that removing the view
 * tells the mediator and drops it from the cache.
 */
using Alsanor.Strange.Mediators;
using strange.extensions.command.impl;
using strange.extensions.context.impl;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // A view mediated through the game's MediateView command, in a Hex4Context started by its ContextView as AppView starts
    // AppContext, with the mediation bindings that BindAppModels and BindAppCommands make.
    public class MediationTests
    {
        public interface ITestView : IMediatableView
        {
        }

        public class TestView : MediatableView, ITestView
        {
        }

        public class TestMediator : Mediator<ITestView>
        {
            /// <summary>
            /// Static, so the test can reach the mediator the binder created. Each OnRegister
            /// overwrites it, so it holds only the latest registration.
            /// </summary>
            public static TestMediator registered;
            public bool removed;

            public override void OnRegister()
            {
                registered = this;
            }

            public override void OnRemove()
            {
                removed = true;
            }
        }

        public class BindMediation : Command
        {
            public override void Execute()
            {
                injectionBinder.Bind<IMediatorMapping>().To<MediatorMapping>().ToSingleton();
                injectionBinder.Bind<IMediatorCache>().To<MediatorCache>().ToSingleton();
                commandBinder.Bind<MediateViewSignal>().To<MediateView>().Pooled().Weak();
                // Registration comes after the singleton binding, because the mapping is fetched
                // from the binder and must already be bound.
                injectionBinder.GetInstance<IMediatorMapping>().Register<ITestView, TestMediator>();
            }
        }

        private class TestContext : Hex4Context
        {
            public TestContext(IContextView view) : base(view)
            {
            }

            /// <summary>
            /// Only the async init signal is bound, and it runs BindMediation. The test dispatches
            /// right after creating the context, so it relies on this init having run by then.
            /// </summary>
            protected override void BindAsyncInitCommands()
            {
                BindAsyncInitContextSignal().To<BindMediation>();
            }

            protected override void BindSyncInitCommands()
            {
            }
        }

        public class TestContextView : ContextView
        {
            public override IHex4Context GetContext()
            {
                return new TestContext(this);
            }
        }

        [Fact]
        public void MediateViewSignalRegistersTheMappedMediatorAndRemovesItWithTheView()
        {
            // Cleared so the context built here becomes the first context instead of joining one
            // left by another test.
            Context.firstContext = null;
            var context = new GameObject("context").AddComponent<TestContextView>().context;
            var view = new GameObject("view").AddComponent<TestView>();

            context.injectionBinder.GetInstance<MediateViewSignal>().Dispatch(view);

            var mediator = TestMediator.registered;
            Assert.Same(view, mediator.view);
            Assert.Same(mediator, context.injectionBinder.GetInstance<IMediatorCache>().GetMediator(typeof(TestMediator)));
            view.Remove();
            Assert.True(mediator.removed);
            Assert.Null(context.injectionBinder.GetInstance<IMediatorCache>().GetMediator(typeof(TestMediator)));
        }
    }
}
