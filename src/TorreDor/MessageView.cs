/*
 * Shows one selectable message row: Init stores the id and fills both labels, and a selection
 * raises onSelect with that id.
 */
using UnityEngine;

namespace TorreDor {
	public class MessageView : MonoBehaviour {
		public string id { get; set; }
		/// <summary>
		/// The empty default handler lets onSelect be raised without a null check.
		/// </summary>
		public event System.Action<string> onSelect = delegate { };
		public UILabel header;
		public UILabel subheader;
		public UISprite typeIcon;
		public UI2DSprite portrait;

		public void Init(string messageId,string headerText, string subheaderText) {
			this.id = messageId;
			header.text = headerText;
			subheader.text = subheaderText;
		}

		public void OnItemSelected() {
			onSelect(id);
		}
	}
}
