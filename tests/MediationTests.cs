using Alsanor.Strange.Mediators;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.impl;
using UnityEngine;
using Xunit;

namespace TorreDor.Tests
{
    // The game's MediateView command, run through a StrangeIoC context bound as BindAppModels and BindAppCommands bind it.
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

        private class TestContext : CrossContext
        {
            public TestContext() : base(null)
            {
            }

            protected override void mapBindings()
            {
                injectionBinder.Bind<strange.framework.api.IInstanceProvider>().Bind<strange.extensions.injector.api.IInjectionBinder>().To(injectionBinder);
                injectionBinder.Bind<ICommandBinder>().To<SignalCommandBinder>().ToSingleton();
                injectionBinder.Bind<IMediatorMapping>().To<MediatorMapping>().ToSingleton();
                injectionBinder.Bind<IMediatorCache>().To<MediatorCache>().ToSingleton();
                injectionBinder.GetInstance<ICommandBinder>().Bind<MediateViewSignal>().To<MediateView>().Pooled().Weak();
                injectionBinder.GetInstance<IMediatorMapping>().Register<ITestView, TestMediator>();
            }
        }

        [Fact]
        public void MediateViewSignalRegistersTheMappedMediatorAndRemovesItWithTheView()
        {
            Context.firstContext = null;
            var context = new TestContext();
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
