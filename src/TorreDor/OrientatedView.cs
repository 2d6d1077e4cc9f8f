/*
 * Shows either a portrait or a landscape screen prefab as a child and swaps them when the
 * orientation changes. SetOrientation narrows the request to a supported orientation and tears
 * down the current child, recycling its curve labels and then despawning it to the "UIPrefab" pool
 * or destroying it. It then spawns the matching prefab and raises wireUp. Without a landscape
 * prefab, every orientation maps to portrait.
 */
using System;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using Alsanor.Strange.Mediators;

namespace TorreDor
{
	public class OrientatedView : MediatableView, IOrientatedView
	{
		public WireableView _portraitScreen;
		public WireableView _landscapeScreen;

		protected ScreenOrientation _currentOrientation;
		protected WireableView _currentView;

		public event Action wireUp;
		public event Action tearDown;

		public IMediatableView currentView { get { return _currentView; } }

		public override Type GetViewType()
		{
			// Reports the type of the portrait prefab's IMediatableView component, whichever
			// orientation is showing.
			return _portraitScreen.GetComponent(typeof(IMediatableView)).GetType();
		}

		public void SetOrientation(ScreenOrientation newOrientation)
		{
			ScreenOrientation newSupportedOrientation = FilterOrientation(newOrientation);
			// Skips the rebuild when the supported orientation is unchanged and a view exists; the
			// null check forces a build when no view is showing, for example after
			// CleanupCurrentView.
			if(newSupportedOrientation == _currentOrientation && _currentView != null)
			{
				return;
			}

			_currentOrientation = newSupportedOrientation;
			CleanupCurrentView();

			if(_currentOrientation == ScreenOrientation.Portrait)
			{
				InstantiateOrientatedView(_portraitScreen);
			}
			else if(_currentOrientation == ScreenOrientation.Landscape)
			{
				InstantiateOrientatedView(_landscapeScreen);
			}
			else
			{
				Log.Warning("ORIENTATED VIEW : UNKNOWN ORIENTATION " + newSupportedOrientation); ;
			}

			wireUp();
		}

		private void RecycleCureLabel() {
			if (_currentView != null) {
				CurveLabel[] curveLabels = _currentView.GetComponentsInChildren<CurveLabel>();
				for (int i = 0; curveLabels != null && i < curveLabels.Length; ++i) {
					curveLabels [i].RecycleLabel();
				}
			}
		}

		public void CleanupCurrentView()
		{
			if(_currentView != null)
			{
				RecycleCureLabel ();
				_currentView.Remove();
				// Detached before despawning; objects not spawned by the pool are destroyed
				// instead.
				if(PoolManager.Pools["UIPrefab"].IsSpawned(_currentView.transform))
				{
					_currentView.transform.SetParent(null);
					PoolManager.Pools["UIPrefab"].Despawn(_currentView.transform);
				}
				else
				{
					Destroy(_currentView.gameObject);
				}
				_currentView = null;
			}
		}

		private ScreenOrientation FilterOrientation(ScreenOrientation newOrientation)
		{
			var newSupportedOrientation = ScreenOrientation.Portrait;
			if(hasLandscapeScreen)
			{
				// For example, PortraitUpsideDown gives Portrait, and LandscapeRight gives
				// Landscape only when a landscape prefab is assigned.
				if(newOrientation == ScreenOrientation.LandscapeRight || newOrientation == ScreenOrientation.Landscape)
				{
					newSupportedOrientation = ScreenOrientation.Landscape;
				}
			}
			return newSupportedOrientation;
		}

		protected virtual void InstantiateOrientatedView(WireableView prefab)
		{
			GameObject instance;
			// Uses the pool when it has a prefab registered under this name and a plain copy
			// otherwise; CleanupCurrentView mirrors this by checking IsSpawned.
			if(PoolManager.Pools["UIPrefab"].prefabs.ContainsKey(prefab.name))
			{
				instance = PoolManager.Pools["UIPrefab"].Spawn(prefab.name).gameObject;
			}
			else
			{
				instance = Instantiate(prefab.gameObject);
			}
			_currentView = instance.GetComponent<WireableView>();
			_currentView.orientatedView = this;

			// worldPositionStays false keeps local values; position and scale are then forced to
			// the origin and unit scale.
			_currentView.transform.SetParent(transform, false);
			_currentView.transform.localPosition = Vector3.zero;
			_currentView.transform.localScale = Vector3.one;
		}

		private bool hasLandscapeScreen
		{
			get { return _landscapeScreen != null; }
		}

		protected override void OnDestroy()
		{
			_landscapeScreen = null;
			_portraitScreen = null;

			base.OnDestroy ();
		}
	}
}
