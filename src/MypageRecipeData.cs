/*
 * Holds a recipe ID and an avatar ID on an object, both hidden from the Inspector.
 */
using UnityEngine;

public class MypageRecipeData : MonoBehaviour
{
    [HideInInspector]
    public int recipeID;

    [HideInInspector]
    public int avatar_id;
}
