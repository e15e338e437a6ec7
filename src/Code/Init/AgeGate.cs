/*
 * Drives the birth-year and gender picker. AgeGate only holds serialized UI references; Init
 * activates it, builds a wrap-around list of years with a blank placeholder between 2000 and 2001,
 * and moves through it with slide ticks and arrow clicks while three text fields show the
 * previous, current and next entries. Gender buttons swap their active and inactive visuals, and
 * OK completes dateAndGenderSelected once a real year and a gender are both set; otherwise it
 * pulses the controls still missing a choice.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Sounds;
using Code.UI;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Init {
  public class AgeGate : MonoBehaviour {
    public class Init {
      private readonly AgeGate binding;

      private const int startYear = 1900;
      private const int splitAfter = 2000;
      private int currentElementIdx;
      public readonly Future<Tpl<DateTime, Gender>> dateAndGenderSelected;

      private readonly List<Option<int>> elements = new List<Option<int>>();
      private Option<Gender> gender = Option<Gender>.None;

      public Init(AgeGate binding, Option<DateTime> dateOfBirthOpt) {
        this.binding = binding;
        binding.gameObject.SetActive(true);

        var currentYear = DateTime.Now.Year;

        // Add 1900 .. 2000
        for (var year = startYear; year <= splitAfter; year++)
          elements.Add(F.some(year));

        // Add special 2000 / 2001 element
        elements.Add(F.none<int>());
        // Without a saved birth date the picker opens on the placeholder, so OK stays disabled
        // until the player moves to a real year.
        currentElementIdx = elements.Count - 1;

        // Add years after 2000
        for (var year = splitAfter + 1; year <= currentYear; year++)
          elements.Add(F.some(year));

        // Maps a year back to its index, adding one after splitAfter to skip the placeholder: 1985
        // gives 85, while 2005 gives 105 + 1 = 106, four slots after 2001 at 102.
        foreach (var dob in dateOfBirthOpt)
          currentElementIdx = dob.Year - startYear + (dob.Year > splitAfter ? 1 : 0);

        updateDisplay();

        // Zero ticks are dropped and the sign is flipped, so a slide moves the list opposite to
        // the raw tick value.
        var slideTicks = binding.slideTicker.onSlideTick
          .filter(t => t._1 != 0)
          .map(t => -t._1);

        var allChanges =
          slideTicks
            .join(binding.left.onClick.map(_ => -1))
            .join(binding.right.onClick.map(_ => 1));

        allChanges.subscribe(pages => {
          // The index may leave the valid range here; updateDisplay wraps it before anything reads
          // elements.
          currentElementIdx += pages;
          updateDisplay();
        });

        // prevent fast sliding from overlapping sounds
        slideTicks.onceEvery(0.15f.seconds(), TimeScale.UnscaledTime)
        .subscribe(_ => binding.clickSound.playIfSet());

        dateAndGenderSelected = Future<Tpl<DateTime, Gender>>.async(out var selected);

        // Each tween scales up and back once over 0.2 seconds; it is paused and not auto-killed so
        // Restart can replay it on every incomplete OK press.
        Func<Transform, float, Tweener> buttonScaleUpAnimation = (t, scale) => {
          return t.DOScale(scale, 0.1f)
            .SetLoops(2, LoopType.Yoyo)
            .SetEase(Ease.OutQuad)
            .SetAutoKill(false)
            .Pause();
        };

        var arrowAnimations = binding.elementsToScale.map(t => buttonScaleUpAnimation(t, 1.5f));
        var boyAnim = buttonScaleUpAnimation(binding.boyInactive.transform, 1.2f);
        var girlAnim = buttonScaleUpAnimation(binding.girlInactive.transform, 1.2f);

        binding.boy.onClick.map(_ => Gender.Boy)
          .join(binding.girl.onClick.map(_ => Gender.Girl))
          .subscribeWhileAlive(binding.gameObject, g => {
            this.gender = F.some(g);
            updateDisplay();
            var isBoy = g == Gender.Boy;
            binding.boyActive.gameObject.SetActive(isBoy);
            binding.boyInactive.gameObject.SetActive(!isBoy);
            binding.girlActive.gameObject.SetActive(!isBoy);
            binding.girlInactive.gameObject.SetActive(isBoy);
          });

        binding.ok.onClick.subscribeWhileAlive(binding.gameObject, _ => {
          // currentElementIdx was wrapped by the last updateDisplay, so this index is in range.
          var selectedYear = elements[currentElementIdx];
          selectedYear.zip(gender).voidFold(
            () => {
              if (selectedYear.isNone) {
                foreach (var tween in arrowAnimations) tween.Restart();
              }

              if (gender.isNone) {
                boyAnim.Restart();
                girlAnim.Restart();
              }
            },
            tpl => {
              // Only a year is picked, so the date becomes 31 December of that year.
              tpl.ua((year, gender) => selected.tryComplete(F.t(new DateTime(year, 12, 31), gender)));
            });
        });
      }

      private void updateDisplay() {
        // Writing the wrapped value back keeps the stored index valid for later reads.
        currentElementIdx = wrapElement(currentElementIdx);
        binding.text1.text = elementDisplayText(currentElementIdx - 1);
        binding.text2.text = elementDisplayText(currentElementIdx);
        binding.text3.text = elementDisplayText(currentElementIdx + 1);
        var enabled = elements[currentElementIdx].isSome && gender.isSome;
        binding.okActive.SetActive(enabled);
        binding.okInactive.SetActive(!enabled);
      }

      private string elementDisplayText(int elementIdx) =>
        elements[wrapElement(elementIdx)].map(a => a.ToString()).getOrElse("----");

      /// <summary>
      /// Adds or subtracts the list length until in range: -1 becomes Count - 1, the latest year,
      /// and Count becomes 0, which is 1900.
      /// </summary>
      private int wrapElement(int elementIdx) {
        while (elementIdx < 0) elementIdx += elements.Count;
        while (elementIdx >= elements.Count) elementIdx -= elements.Count;
        return elementIdx;
      }
    }

    [SerializeField, NotNull] private UIClickForwarder left;
    [NotNull, SerializeField] private UIClickForwarder right;
    [SerializeField, NotNull] private UIClickForwarder boy;
    [SerializeField, NotNull] private UIClickForwarder girl;
    [SerializeField, NotNull] private UIClickForwarder ok;
    [SerializeField, NotNull] private Transform[] elementsToScale;
    [SerializeField, NotNull] private Text text1;
    [SerializeField, NotNull] private Text text2;
    [SerializeField, NotNull] private Text text3;
    [SerializeField, NotNull] private SlideTickerForwarder slideTicker;
    [NotNull, SerializeField] private SoundInfo clickSound;

    [SerializeField, NotNull] private GameObject okActive;
    [SerializeField, NotNull] private GameObject okInactive;

    [SerializeField, NotNull] private GameObject boyActive;
    [SerializeField, NotNull] private GameObject boyInactive;

    [SerializeField, NotNull] private GameObject girlActive;
    [NotNull, SerializeField] private GameObject girlInactive;
  }
}
