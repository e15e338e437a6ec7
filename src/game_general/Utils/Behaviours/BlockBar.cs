/*
 * Shows a fractional count as a row of blocks. The first block is a placed template. More blocks
 * are cloned from it when maxActions grows, and destroyed from the end when it shrinks. Setting
 * activeActions calls refreshValues: blocks before the last active one are filled, that block gets
 * the fractional remainder, and the rest are emptied. A click on block n, counted from 1, is
 * pushed through the click stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Logger;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using Object = System.Object;

namespace game_general.Utils.Behaviours {
  public class BlockBar : MonoBehaviour, IMB_Start, IMB_Awake {

    [SerializeField, NotNull, FormerlySerializedAs("firstBlock")]
    BlockBarElement _firstBlock;
    /// <summary>
    /// Lazy so the first block's setup runs once, whichever comes first: Awake, or cloning in
    /// maxActions.
    /// </summary>
    readonly LazyVal<BlockBarElement> firstBlockL;
    BlockBarElement firstBlock => firstBlockL.get;
    
    readonly List<BlockBarElement> blockList = new List<BlockBarElement>();

    [SerializeField]
    Color inactiveColor = new Color(1, 1, 1, 0.3f);

    [SerializeField]
    bool activeOnlyLast;

    /// <summary>
    /// Built in the constructor because a field initializer cannot refer to the instance. The
    /// serialized block is read only when the value is first evaluated.
    /// </summary>
    BlockBar() {
      firstBlockL = F.lazy(() => {
        blockList.Add(_firstBlock);
        activeColor = _firstBlock.bar.color;
        backgroundColor = _firstBlock.backgroundColor;
        // The template block reports 1 when clicked.
        _firstBlock.gameObject.uiClick().subscribe(_ => _click.push(1));
        refreshColors();
        return _firstBlock;
      });
    }

    /// <summary>
    /// Starts at 1, so a fresh bar shows one full block.
    /// </summary>
    float _activeActions = 1;
    Color activeColor;
    Color backgroundColor;
	  readonly Subject<int> _click = new Subject<int>();
	  public com.beltelor.CalroRa.Reactive.IObservable<int> click => _click;

    public float activeActions {
      get { return _activeActions; }
      set {
        // Exact float comparison: only an identical value skips the refresh.
        if (_activeActions == value) return;
        _activeActions = value;
        refreshValues();
      }
    }

    public void Awake() {
      firstBlockL.getM();
    }
    
    public void Start() {
      refreshValues();
    }
    
    void refreshValues() {
      // Example: 2.3 rounds up to 3 active blocks.
      var active = (uint)Mathf.CeilToInt(activeActions);
      // A value above the block count is clamped to the count, after a warning.
      if (maxActions < active) {
        if (Log.isWarn) Log.warn($"{nameof(BlockBar)}({name}) active={activeActions} when max={maxActions}!");
        active = maxActions;
      }
      for (var i = 0; i < blockList.Count; i++) {
        // Example: 2.3 on three blocks gives 1, 1, 0.3. The 0.00001 offset makes a whole 2 give
        // its last block 1 rather than 0. At 0 the unsigned active - 1 wraps around, so no block
        // matches and every block gets 0. With activeOnlyLast, only the last active block shows.
        blockList[i].value = 
          i == active - 1 ? activeActions - Mathf.Floor(activeActions - 0.00001f) :
            activeOnlyLast ? 0 :
            i < active ? 1 : 0;
      }
    }

    void refreshColors() {
      for (var i = 0; i < blockList.Count; i++) {
        var block = blockList[i];
        block.activeColor = activeColor;
        block.inactiveColor = inactiveColor;
        block.backgroundColor = backgroundColor;
      }
    }

    public void setColors(Color active, Color inactive, Color background) {
      // Values are applied again after the colors, because a block repaints its image only when
      // its value is set.
      activeColor = active; inactiveColor = inactive; backgroundColor = background; refreshColors();
      refreshValues();
    }
    
    /// <summary>
    /// Keeps the current inactive and background alpha. Example: red with an inactive alpha of 0.3
    /// makes the inactive color red at 0.3.
    /// </summary>
    public void setColors(Color active) =>
      setColors(
        active,
        active.withAlpha(inactiveColor.a),
        active.withAlpha(backgroundColor.a)
      );

    public uint maxActions {
      get { return (uint) blockList.Count; }
      set {
        // Zero is raised to 1, so the template at index 0 is never destroyed.
        value = Math.Max(value, 1);
          
        while (blockList.Count < value) {
          // Cloned from the first block, whose lazy setup runs here if Awake has not run yet.
          var block = Instantiate(firstBlock);
          block.transform.SetParent(transform, false);
          block.activeColor = activeColor;
          block.inactiveColor = inactiveColor;
          block.backgroundColor = backgroundColor;
          block.value = 0;
          blockList.Add(block);
          
          // Captured per clone, so a click reports this block's position counted from 1.
          var number = blockList.Count;
          block.gameObject.uiClick().subscribe(_ => _click.push(number));
        }
          
        while (blockList.Count > value) {
          // Unity destroys the object at the end of the frame, but the block leaves the list right
          // away.
          Destroy(blockList.Last().gameObject);
          blockList.RemoveAt(blockList.Count - 1);
        }
        refreshValues();
      }
    }

    /// <summary>
    /// Calls f for each block of type T and skips the others.
    /// </summary>
    public void withEachElement<T>(Act<T> f) where T : BlockBarElement {
      foreach (var element in blockList) {
        foreach (var t in F.opt(element as T)) f(t);
      }
    }
    
    public void withIndElement<T>(int ind, Act<T> f) where T : BlockBarElement {
      // No range check: ind must be below maxActions.
      foreach (var t in F.opt(blockList[ind] as T)) f(t);
    }
    
  }
}
