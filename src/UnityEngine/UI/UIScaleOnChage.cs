/*
 * Scales the object uniformly by comparing one rect dimension, width or height, with a stored
 * reference size. The scale is the current size divided by that reference.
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
public class UIScaleOnChage : UIBehaviour {
    /// <summary>
    /// Reference size in rect units. Capturing it with calculateTarget gives scale 1 at the current
    /// size.
    /// </summary>
    public float target = 1f;
    public Type constraintType;
    
    private RectTransform rt;
    
    [AdvancedInspector.Inspect]
    private void calculateTarget() {
        var rtx = GetComponent<RectTransform>();
        // Any mode other than ON_WIDTH uses the height.
        if(constraintType == Type.ON_WIDTH) target = rtx.rect.width;
        else target = rtx.rect.height;
    }

    protected override void OnRectTransformDimensionsChange() {
        if(rt == null) rt = GetComponent<RectTransform>();
        float scale;
        // Example: ON_WIDTH with target 400 and a rect 600 wide gives scale 1.5 on all three axes.
        // A target of zero gives an infinite or NaN scale.
        if(constraintType == Type.ON_WIDTH) scale = rt.rect.width / target;
        else scale = rt.rect.height / target;
        transform.localScale = Vector3.one * scale ;
    }

    public enum Type {
        ON_WIDTH,
        ON_HEIGHT
    }
}
}
