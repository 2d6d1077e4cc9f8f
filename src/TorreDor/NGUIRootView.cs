/*
 * Sets the root type to NGUI before the base Awake runs, and creates UI objects as children of
 * this one through NGUITools.AddChild.
 */
using strange.extensions.context.impl;
using UnityEngine;

namespace TorreDor
{
	public class NGUIRootView : UIRootViewBase
	{
		protected override void Awake()
		{
			rootType = UIScreenTypeId.NGUI;
			base.Awake();
		}

		protected override GameObject CreateGameObject(GameObject prefab)
		{
			return NGUITools.AddChild(gameObject, prefab);
		}
	}
}
