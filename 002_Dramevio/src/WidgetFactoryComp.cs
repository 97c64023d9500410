/*
 * Creates widgets from a prefab under a parent, either as uGUI children of a Canvas or through
 * NGUI, registers their localization bindings with ResourceManager and keeps them in a list.
 * ShowInstance and HideInstance manage one shared widget created on first use, and DestroyWidget
 * refuses to destroy it. Other widgets are destroyed after the OnWidgetDestroy hook runs.
 * Subclasses can override OnWidgetCreate and OnWidgetDestroy.
 */
using Dramevio.Common.Extensions;
using Dramevio.Common.Resources;
using System.Collections.Generic;
using Dramevio.UI;
using UnityEngine;


public class WidgetFactoryComp : MonoBehaviour
{
    [SerializeField]
    protected GameObject _widgetParent;
    [SerializeField]
    protected GameObject _widgetPref;

    [SerializeField]
    private bool nativeUI;
    protected List<Widget> _widgets;
    protected Widget _widgetInstance;

    protected virtual void Awake()
    {
        _widgets = new List<Widget>();
    }

    public Widget CreateWidget()
    {
        var widget = OnWidgetCreate();

        // A prefab without a Widget component gives null, and then nothing is registered or added
        // to the list.
        if (!widget)
            return null;

        // Each binding is registered and refreshed straight away rather than waiting for a later
        // update.
        var locBinds = widget.GetComponentsInChildren<LocalizationBinding>();

        foreach (var item in locBinds)
        {
            UnitySingleton<ResourceManager>.Instance.RegisterBinding(item);
            item.UpdateBinding();
        }
        _widgets.Add(widget);

        return widget;
    }

    public void DestroyWidget(Widget instance)
    {
        // The shared instance is skipped, so ShowInstance never keeps a reference to a destroyed
        // object.
        if (instance != _widgetInstance)
        {
            OnWidgetDestroy(instance);
            NGUITools.Destroy(instance.gameObject);
            _widgets.Remove(instance);
        }
    }

    protected virtual Widget OnWidgetCreate()
    {
        Widget instance = null;

        if (nativeUI)
        {
            // When the parent has a Canvas, its world camera is set to the UI camera of
            // HKGameUIManager.
            Canvas canvas = _widgetParent.GetComponent<Canvas>();
            if (canvas)
            {
                canvas.worldCamera = UnitySingleton<HKGameUIManager>.Instance.UICamera.GetComponent<Camera>();
            }

            GameObject wtidget = GameObject.Instantiate(_widgetPref, _widgetPref.transform.position, _widgetPref.transform.rotation) as GameObject;
            // worldPositionStays is false, so the prefab's position is kept as a local offset
            // under the new parent.
            wtidget.transform.SetParent(_widgetParent.transform, false);

            instance = wtidget.GetComponent<Widget>();
        }
        else
        {
            GameObject wtidget = NGUITools.AddChild(_widgetParent, _widgetPref);
            instance = wtidget.GetComponent<Widget>();
        }

        return instance;
    }

    protected virtual void OnWidgetDestroy(Widget w)
    { }

    public Widget ShowInstance()
    {
        if (null == _widgetInstance)
        {
            _widgetInstance = CreateWidget();
        }

        // Checked again because CreateWidget can return null.
        if (null != _widgetInstance)
        {
            _widgetInstance.Show();
        }

        return _widgetInstance;
    }

    public void HideInstance()
    {
        if (null != _widgetInstance)
        {
            _widgetInstance.Hide();
        }
    }
}
