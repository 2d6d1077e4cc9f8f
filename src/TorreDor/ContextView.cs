/*
 * Base of the root views that own a context (AppView, GameContextView). Awake creates the context
 * through GetContext, and the context runs its async init at once; Start, when every object of the
 * scene is awake, runs the sync init and reports ContextStarted. A view that makes its context
 * later overrides Awake and calls StartContext and StartSync itself. Sub-views made from prefabs are
 * kept in attachedPrefabs under their prefab id; destroying the view removes its context.
 */
using System.Collections.Generic;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
    public abstract class ContextView : MediatableView, IContextView
    {
        protected IHex4Context _context;

        private readonly IDictionary<string, IMediatableView> _attachedPrefabs = new Dictionary<string, IMediatableView>();

        public IHex4Context context
        {
            get
            {
                return _context;
            }
        }

        public virtual IDictionary<string, IMediatableView> attachedPrefabs
        {
            get
            {
                return _attachedPrefabs;
            }
        }

        public abstract IHex4Context GetContext();

        public virtual void ContextStarted()
        {
        }

        public virtual IMediatableView CreateSubView(string prefabId)
        {
            var newView = ViewUtilitites.CreateSubView(prefabId, this.gameObject);
            attachedPrefabs[prefabId] = newView;

            return newView;
        }

        protected void StartContext()
        {
            _context = GetContext();
        }

        protected override void Awake()
        {
            base.Awake();
            StartContext();
        }

        protected override void Start()
        {
            base.Start();
            // Views that make their context later have none yet and start it themselves.
            if (_context != null)
            {
                _context.StartSync();
                ContextStarted();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_context != null)
            {
                _context.OnRemove();
            }
        }
    }
}
