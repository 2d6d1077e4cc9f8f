/*
 * One recipe row: icons, a description and an on/off pair that shows whether the recipe is owned.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyPage_Recipe_Item : MonoBehaviour
{
	public UISprite[] itemIcons;
	public GameObject avatarContainer;
	public UILabel descLabel;
	public GameObject recipeOff;
	public GameObject recipeOn;

	[HideInInspector]
	public bool isRecipeAniOK;
	[HideInInspector]
	public int recipeID;
	
	public void SetIcons(List<string> icons)
	{
		// Icons are matched by index, so the list needs at least as many names as there are icon
		// slots, and any extra names are ignored.
		for(int i = 0;i < itemIcons.Length;i++)
		{
			itemIcons[i].spriteName = icons[i];
		}
	}
	
	public void SetDesc(string desc)
	{
		descLabel.text = desc;
	}
	
	public void SetState(bool isGotRecipe)
	{
		if(isGotRecipe)
		{
			recipeOff.gameObject.SetActive(false);
			recipeOn.gameObject.SetActive(true);
		}
		else
		{
			recipeOff.gameObject.SetActive(true);
			recipeOn.gameObject.SetActive(false);
		}
	}
}
