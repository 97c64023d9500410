using Dramevio.UI;
using UnityEngine;

/// <summary>
/// The in-game trolley. It follows which category of its pop-up is open: a category click opens
/// that category, and the click on the open one, which the pop-up answers by closing it, clears
/// currentCategory.
/// </summary>
public class TrolleyWidget : Widget
{
    public string currentCategory;

    [SerializeField]
    private TrolleyPopUp _popUp;

    private void OnEnable()
    {
        _popUp.OnTrolleyCategoryClick += PopUp_OnCategoryClick;
    }

    private void OnDisable()
    {
        _popUp.OnTrolleyCategoryClick -= PopUp_OnCategoryClick;
    }

    private void PopUp_OnCategoryClick(string categoryKey)
    {
        if (currentCategory == categoryKey)
        {
            currentCategory = null;
            return;
        }

        currentCategory = categoryKey;
        _popUp.SetCategoryActive(categoryKey, true);
    }
}
