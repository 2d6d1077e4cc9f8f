/*
 * Game-scene context root that exposes its tutorial, background, boosts and bubble views to its
 * mediator. Each time it is enabled, it waits two frame ends, starts the context only the first
 * time, then runs StartSync and ContextStarted, which does nothing here.
 */
using System.Collections;
using System.Collections.Generic;
using strange.extensions.context.api;
using TorreDor;
using UnityEngine;

namespace TorreDor
{
	public class GameContextView: ContextView, IGameContextView
	{
		public TutorialView thisTutorialView;
		public BackgroundView gameBackgroundView;
		public GameObject boardShine;
		// The in-level boosts bar and the boost's info bubble, parts of the game screen.
		public BoostsView thisBoostsView;
		public BoostBubbleView thisBoostBubbleView;
		private bool isInitContext= false;

	    public DebugConnectorView debugger;

		/// <summary>
		/// TutorialView
		/// </summary>
		/// <value>The tutorial view.</value>
		public ITutorialView tutorialView { get { return this.thisTutorialView; } }

        public  Vector2 position
        {
            set { 
                transform.localPosition = value;
            }
        }

		public Alsanor.Strange.Mediators.IMediatableView backgroundView
		{
			get{ return this.gameBackgroundView; }
		}

		public Alsanor.Strange.Mediators.IMediatableView boostsView
		{
			get{ return this.thisBoostsView; }
		}

		public Alsanor.Strange.Mediators.IMediatableView boostBubbleView
		{
			get{ return this.thisBoostBubbleView; }
		}

		public GameObject BoardShine
		{
			get{ return this.boardShine;}
		}

		/// <summary>
		/// The empty override means the base Awake does nothing here; startup runs from OnEnable
		/// through InitGameContext.
		/// </summary>
		protected override void Awake(){}

		void OnEnable()
		{
			StartCoroutine(InitGameContext());
		}

		IEnumerator InitGameContext()
		{
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // isInitContext limits StartContext to one call across re-enables, while StartSync and
            // ContextStarted run on every enable.
            if(!isInitContext)
			{
				this.StartContext();
                isInitContext = true;
			}
            _context.StartSync();
			this.ContextStarted ();
			yield return null;
		}

		public override IHex4Context GetContext()
		{
			return new GameContext(this);
		}

		public void OnGameStarted(bool editorActive)
		{
			// Needs an Animation with a BoardShine clip on the shine object. It is skipped when
			// editorActive is true.
			if(this.BoardShine != null&&editorActive == false)
			{
				this.BoardShine.GetComponent<Animation> ().Play ("BoardShine");
			}
		}

	    public IDebugConnectorView debugView { get { return debugger; } }

        public override void ContextStarted()
        {
        }

    }
}
