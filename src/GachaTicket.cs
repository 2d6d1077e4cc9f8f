/*
 * Holds the widgets for one ticket row, and the write-only properties pass the icon, name and
 * count straight to the sprite and labels.
 */
using UnityEngine;

public class GachaTicket : MonoBehaviour
{
	public UISprite ticketSprite;
	public UILabel ticketNameLabel;
	public UILabel ticketNumLabel;

	public string ticketIcon
	{
		set
		{
			this.ticketSprite.spriteName = value;
		}
	}
	
	public string ticketName
	{
		set
		{
			this.ticketNameLabel.text = value;
		}
	}

	public string ticketNum
	{
		set
		{
			this.ticketNumLabel.text = value;
		}
	}
	
	[HideInInspector]
	public int id;
}
