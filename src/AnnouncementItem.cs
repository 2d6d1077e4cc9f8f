/*
 * Fills one announcement panel with prize names and their odds, resizes its background and
 * collider to fit, and returns the new height. InitItem reads the current gacha pool from the
 * shared ModelInstance and lists either themes or single items. InitItem_eventGacha lists a
 * caller-given set and shows each prize's share. Names and percentages go into two parallel
 * labels, and each row adds a newline to both so the two labels line up.
 */
using UnityEngine;
using System.Collections.Generic;
using TorreDor;

public class AnnouncementItem : MonoBehaviour {

	public UISprite background;
	public UILabel title;
	public UILabel itemName;
	public UILabel itemPercent;

	public int InitItem (bool isTheme, IAvatarItemDic avatarItemDic, int position_y)
	{
		IGachaItemDic igachaitemDic = ModelInstance.Instance.gachaItemDic;
		ILocalizationService iLocalizationService = ModelInstance.Instance.localizationService;
		IThemeLevelList iThemeLevelList = ModelInstance.Instance.themeLevelList;
		IUser iUser = ModelInstance.Instance.user;
		// The pool's items are copied into a new list, so the sort below reorders only this local
		// list.
		List<IGachaItem> gachaItems = new List<IGachaItem> (igachaitemDic.GetGachaItemsByPoolID (iUser.gachaData.currentGachaPoolID).ToArray ());
		string names = string.Empty;
		string percents = string.Empty;
		// Height starts from the background's current height, adds 48 per row and loses 90 at the
		// end. With a height of 200 and 3 rows this gives 200+144-90=254.
		int height = this.background.height;
		if (isTheme) {
			this.title.text = iLocalizationService.GetText ("announcement_theme_title", new object[0]);
			using (List<IThemeLevel>.Enumerator themeLevelEnumerator = iThemeLevelList.themeLevels.GetEnumerator ()) {
				while (themeLevelEnumerator.MoveNext ()) {
					IThemeLevel themeLevel = themeLevelEnumerator.Current;
					float percent = 0f;
					foreach (IGachaItem gachaItem in gachaItems) {
						// A theme's chance is the sum of percent over the items whose theme_order
						// equals its themeID. Themes whose sum is zero get no row.
						if (themeLevel.themeID == gachaItem.theme_order) {
							percent += (float)gachaItem.percent;
						}
					}
					if (percent != 0f) {
						names += iLocalizationService.GetText (themeLevel.themeName_key, new object[0]);
						names += "\n";
						// The stored percent is divided by 100 for display, so a stored 250 shows
						// as 2.5%.
						percents = percents + (float)percent / 100f + "%\n";
						height += 48;
					}
				}
			}
		} else {
			this.title.text = iLocalizationService.GetText ("announcement_item_title", new object[0]);
			gachaItems.Sort ((IGachaItem x, IGachaItem y) => {
				if (x.percent <= y.percent) {
					return 1;
				}
				return -1;
			});
			using (List<IGachaItem>.Enumerator gachaItemEnumerator = gachaItems.GetEnumerator ()) {
				while (gachaItemEnumerator.MoveNext ()) {
					IGachaItem gachaItem = gachaItemEnumerator.Current;
					if (gachaItem.percent != 0) {
						names = names + iLocalizationService.GetText (avatarItemDic.GetAvatarItemByID (gachaItem.item_id).item_name, new object[0]);
						names += "\n";
						float percent = (float)gachaItem.percent;
						percents = percents + percent / 100f + "%\n";
						height += 48;
					}
				}
			}
		}
		height -= 90;
		this.background.height = height;
		base.GetComponent<BoxCollider> ().size = this.background.localSize;

		this.itemName.text = names;
		this.itemPercent.text = percents;
		// With height 254 and position_y 10, the panel sits at y = -(127+10) = -137. height / 2 is
		// integer division.
		base.gameObject.transform.localPosition = new Vector3 (0f, (float)(-(float)(height / 2 + position_y)), 0f);
		return height;
	}

	public int InitItem_eventGacha(IAvatarItemDic avatarItemDic, IMiniCharDic miniCharDic, List<IEventGachaItem> items) {
		ILocalizationService iLocalizationService = ModelInstance.Instance.localizationService;
		List<IEventGachaItem> sortedItems = new List<IEventGachaItem>(items.ToArray());
		string s1 = string.Empty;
		string s2 = string.Empty;
		int h1 = background.height;
		int total = 0;

		title.text = iLocalizationService.GetText("announcement_item_title");
		
		sortedItems.Sort((x, y) =>
		{
			return x.percent > y.percent ? -1 : 1;
		});

		// The total includes every item, zero percents too.
		foreach (var item in sortedItems) {
			total += item.percent;
		}

		foreach (var item in sortedItems) {
			if (item.percent != 0) {
				// Items with isMini equal to 1 take their name from miniCharDic, and all others
				// take it from avatarItemDic.
				if (item.isMini != 1) {
					s1 = s1 + iLocalizationService.GetText(avatarItemDic.GetAvatarItemByID(item.item_id).item_name) + "\n";
				} else {
					s1 = s1 + iLocalizationService.GetText(miniCharDic.getMiniCharByID(item.item_id).minichar_name) + "\n";
				}
				// Percents of 30 and 10 give a total of 40, so they show as 75.00% and 25.00%.
				s2 = s2 + ((item.percent*100f)/total).ToString("F2") + "%\n";
				// Rows add 70 each here, and the panel's position is left unchanged.
				h1 += 70;
			}
		}
		h1 -= 90;
		background.height = h1;
		GetComponent<BoxCollider>().size = background.localSize;
		itemName.text = s1;
		itemPercent.text = s2;
		return h1;
	}
}
