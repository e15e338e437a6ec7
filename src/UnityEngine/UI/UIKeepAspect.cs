/*
 * Holds a RectTransform at a fixed width-to-height ratio. Whenever its size changes, the code
 * rewrites one dimension of its sizeDelta from the other dimension.
 */
using System;
using System.Runtime.CompilerServices;
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.Utilities;
using com.beltelor.CalroRa.Logger;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI
{
[RequireComponent(typeof(RectTransform))][AdvancedInspector.AdvancedInspector(true)]
public class UIKeepAspect : UIBehaviour {
    public float ratio = 1f;
    public UIKeepAspect.Type resizeType;

    /// <summary>
    /// Cached on the first size change. calculateRatio looks up the component for itself.
    /// </summary>
    private RectTransform rt;

    /// <summary>
    /// Inspector button that stores the current rect's width divided by its height; a height of
    /// zero gives an infinite or NaN ratio.
    /// </summary>
    [AdvancedInspector.Inspect]
    private void calculateRatio() {
        var rtx = GetComponent<RectTransform>();
        ratio = rtx.rect.width / rtx.rect.height;
    }

    protected override void OnRectTransformDimensionsChange() {
        if(rt == null) rt = GetComponent<RectTransform>();
        var size = rt.sizeDelta;
        // Example: a width of 200 with ratio 2 gives a height of 100. Only sizeDelta is written,
        // so with stretched anchors the result is added to the anchor span rather than replacing
        // the size.
        if(resizeType == UIKeepAspect.Type.RESIZE_HEIGHT) size.y = rt.rect.width / ratio;
        else if (resizeType == Type.RESIZE_WIDTH) size.x = rt.rect.height * ratio;
        rt.sizeDelta = size;
    }

    public enum Type {
        RESIZE_WIDTH,
        RESIZE_HEIGHT
    }
}
}
