/*
 * A help view with three write-only texts, a close event and a toggle for the energy image.
 */
using System;
using Alsanor.Strange.Mediators;
using UnityEngine;
using UnityEngine.UI;


namespace TorreDor
{
	public interface IHelpView : IWireableView, IMediatableView
	{
		event Action onClose;

		string titleText { 
			set;
		}
       
		string captionText { 
			set;
		}

		string declineText { 
			set;
		}
	    
	

		void ShowEnergyImage (bool vis);
	}
}
