/*
 * One category section of the gallery: a grid holding the video buttons and a label. The label
 * shows the localized value of the key, or the key itself when that value is empty. It is
 * refreshed whenever the key is set and each time the object is enabled.
 */
using UnityEngine;

using Dramevio.GameEntity.Variables;

public class VGW_InnerCategoryGrid : MonoBehaviour
{
    [SerializeField]
    private UIGrid _categoryGrid;

    [SerializeField]
    private UILabel _categoryLabel;

    private string _categoryKey;

    public string CategoryName
    {
        get
        {
            return _categoryLabel.text;
        }

        set
        {
            _categoryLabel.text = value;
        }
    }

    public string CategoryKey
    {
        get
        {
            return _categoryKey;
        }

        set
        {
            _categoryKey = value;
            SetupLocalizedName();
        }
    }

    public UIGrid CategoryGrid
    {
        get
        {
            return _categoryGrid;
        }
    }

    private void OnEnable()
    {
        SetupLocalizedName();
    }

    private void SetupLocalizedName()
    {
        // Before a key is assigned, the label keeps whatever text it already had.
        if (_categoryKey == null)
        {
            return;
        }

        string defaultCategoryName = LocalizedStringVar.GetValue(_categoryKey);
        // Example: for a key whose localized value is empty or null, the label shows the raw key.
        CategoryName = !string.IsNullOrEmpty(defaultCategoryName) ? defaultCategoryName : _categoryKey;
    }
}
