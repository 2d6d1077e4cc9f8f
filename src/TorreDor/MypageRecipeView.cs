/*
 * Builds and drives a recipe list. AddRecipe instantiates the item template into the grid for each
 * recipe, fills in its icons, description, id and unlocked flag, and for unlocked recipes also
 * loads an avatar prefab and plays its frame animation inside the item's avatar container.
 * Reposition asks the grid to lay out its children. A click stores the item's id and flag in
 * clickRecipeID and clickRecipeOK, then raises onClickRecipe only for unlocked recipes. The cancel
 * and gacha handlers lock the UI and fire their events after a short delay.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TorreDor {
	public class MypageRecipeView :WireableView, IMypageRecipeView {
	    public UIGrid grid;
        public GameObject itemObj;
	    public event System.Action onCancel;
        public event System.Action onClickRecipe;
        public event System.Action onGacha;
        public int clickRecipeID { get; set; }
        public bool clickRecipeOK { get; set; }

        public void OnCancel()
        {
            // Does nothing when LockUI(0.4f) returns false, so no delayed callback is scheduled on
            // that tap.
            if (!LockUI(0.4f)){
                return;
            }
	        // The grid children are destroyed before onCancel runs, 0.2 seconds after the tap, so
	        // handlers see an empty list.
	        StartCoroutine (DelayInvoke (()=> {
	            NGUITools.DestroyChildren(grid.transform);
                onCancel.Invoke();
	        },0.2f));
	    }

        GameObject CreateItem(GameObject src)
        {
            var item = GameObject.Instantiate(src);
            return item;
        }

        public void AddRecipeAvatar(int avatarID,List<int> items,int miniID,IAvatarAnimation animation,Transform parent)
        {
            GameObject ins = GetAvatarByID(avatarID);
            FrameAnimation fa = ins.GetComponent<FrameAnimation>();
            // The animation is built from the item list and miniID and is then given to the
            // prefab's FrameAnimation component.
            var ani =  animation.GetFrameAnimation(items,miniID);
            fa.SetAnimationLayer(ani,70, true);

            ins.transform.SetParent(parent);
            ins.transform.localPosition = Vector3.zero;
            // Shrinks the avatar to 40% in x and y to fit the container, and leaves z at 1.
            ins.transform.localScale = new Vector3(0.4f,0.4f,1);
            ins.gameObject.SetActive(true);
            // Naming the instance after the avatar id lets it be identified in the hierarchy, for
            // example "12".
            ins.name = avatarID.ToString();
        }


        GameObject GetAvatarByID(int id)
        {
           // Loads from the path "Prefabs/Avatar/" plus the id, for example "Prefabs/Avatar/12"
           // for id 12.
           var avatarPrefab = calmefen.ResourcesEx.LoadResourcesOrLocal("Prefabs/Avatar/" + id) as GameObject;
            var ins = GameObject.Instantiate(avatarPrefab);
            return ins;
        }



        public void AddRecipe(int recipeID, List<string> itemIcons, bool isRecipOK,int avatarID,List<int> items,int miniID,IAvatarAnimation animation,string desc) {
            var recipeObject = CreateItem(itemObj);

            recipeObject.transform.localScale = Vector3.one;
            grid.AddChild(recipeObject.transform);
            // Unit scale is set again after AddChild, so the item ends at scale one whatever
            // parenting changed.
            recipeObject.transform.localScale = Vector3.one;
            MyPage_Recipe_Item myitem = recipeObject.transform.GetComponent<MyPage_Recipe_Item>();
            myitem.SetIcons(itemIcons);
            myitem.recipeID = recipeID;
            myitem.isRecipeAniOK = isRecipOK;
            myitem.SetDesc(desc);
            // Only unlocked recipes get an avatar; locked ones are only switched to state false.
            if (isRecipOK)
            {
                myitem.SetState(true);
                AddRecipeAvatar(avatarID,items,miniID,animation,myitem.avatarContainer.transform);
            }else{
                myitem.SetState(false);
            }
        }

        public void Reposition()
        {
             grid.Reposition();
        }

        public void OnClickRecipe(GameObject obj)
        {
           var recipeItem = obj.GetComponent<MyPage_Recipe_Item>();
            // The id and flag are recorded even for locked recipes, but the event is raised only
            // for unlocked ones.
            clickRecipeID = recipeItem.recipeID;
            clickRecipeOK = recipeItem.isRecipeAniOK;
            if (!recipeItem.isRecipeAniOK)
            {
                return;
            }
            onClickRecipe.Invoke();
        }

        public void OnGacha()
        {
            if (!LockUI(0.4f))
            {
                return;
            }

            // onGacha is read when this line runs, so handlers subscribed during the 0.2 second
            // delay are not called.
            StartCoroutine(DelayInvoke(onGacha, 0.2f));
        }

	}
}
