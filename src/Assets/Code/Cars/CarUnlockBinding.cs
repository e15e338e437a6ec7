/*
 * Drives the car-unlock panel from reactive inputs: the car to unlock, the time it unlocks and
 * whether ads are available. Init subscribes to those values and turns the unlock time into a
 * remaining-time value. A one-second tick refreshes that value each time the component is enabled.
 * A combined subscription then picks which unlock buttons are visible and writes the price,
 * heading and countdown texts. The car type itself holds the serialized UI parts, plays the
 * unlock, appear, disappear and finger tweens, and forwards OnEnable to Init through an event. All
 * of Init's subscriptions and its OnEnable handler are released by Dispose.
 */
using System;
using System.Linq;
using Assets.Code.Models;
using Assets.Code.Sounds;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.CalroRa.Components;
using com.beltelor.CalroRa.Components.Interfaces;
using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Data;
using com.beltelor.CalroRa.Data.typeclasses;
using com.beltelor.CalroRa.dispose;
using com.beltelor.CalroRa.Extensions;
using com.beltelor.CalroRa.Functional;
using com.beltelor.CalroRa.Reactive;

namespace Assets.Code.Cars
{
    /// <summary>
    /// Data and components to enable and show different types and representations of a car unlock.
    /// </summary>
    public class CarUnlockBinding : MonoBehaviour, IMB_OnEnable
    {
        [SerializeField] Color newCarInTextColor;
        [SerializeField] Color carReadyTextColor;

        [SerializeField, NotNull] Text carCooldownText;
        [SerializeField, NotNull] Text coinUnlockText;
        [SerializeField, NotNull] Text newCarInTextField;

        [SerializeField, NotNull] Transform _carSpritesPosition;
        [SerializeField, NotNull] UIClickForwarder _watchVideo;
        [SerializeField, NotNull] UIClickForwarder _buyWithCoins;
        [SerializeField, NotNull] UIClickForwarder _tapToUnlock;
        [SerializeField, NotNull] UIClickForwarder _unlockAll;
        [SerializeField, NotNull] CarSpritesDisplay _nextUnlockableCar;
        [SerializeField, NotNull] ParticleSystem onUnlockParticles;
        [SerializeField, NotNull] Sprite unlockBackground;
        [SerializeField, NotNull] Sprite normalBackground;

        [SerializeField, NotNull] Image background;
        [SerializeField, NotNull] Transform fingerPointer;

        [SerializeField, NotNull] SoundInfo onCarUnlock;

        /// <summary>
        /// Wires one CarUnlockBinding to the reactive unlock state. It exposes the clickable parts
        /// to callers, and everything it registers goes into the tracker so that Dispose can undo
        /// it.
        /// </summary>
        public class Init : IDisposable
        {
            public readonly CarUnlockBinding backing;
            public Transform carSpritesPosition => backing._carSpritesPosition;
            public UIClickForwarder watchVideo => backing._watchVideo;
            public UIClickForwarder buyWithCoins => backing._buyWithCoins;
            public UIClickForwarder tapToUnlock => backing._tapToUnlock;
            public UIClickForwarder unlockAll => backing._unlockAll;
            public CarSpritesDisplay nextUnlockableCar => backing._nextUnlockableCar;
            public Transform fingerAnim => backing.fingerPointer;

            readonly DisposableTracker tracker = new DisposableTracker();

            public Init(
                CarUnlockBinding backing,
                IRxVal<Option<CarsSkinModel>> carToUnlock,
                IRxVal<Option<DateTime>> carUnlockedOn,
                IRxVal<bool> adsAvailable,
                Func<Duration, int> calculateUnlockPrice
            ) {
                this.backing = backing;

                // Last unlock date seen from carUnlockedOn. It is shared by the date subscription
                // and the tick so the tick can recompute the remaining time without resubscribing.
                var unlockedOnDateOpt = Option<DateTime>.None;
                var remainingUnlockTime = RxRef.a(Option<TimeSpan>.None);

                // The pointer is hidden, but its looping move starts now so it is already moving
                // if something shows it later.
                fingerAnim.gameObject.SetActive(false);
                backing.playFingerMovement();

                // Show next unlockable car within the Inner UIs
                nextUnlockableCar.showCarSprite.value = true;
                nextUnlockableCar.layerOffsetRef.value = new CarSpritesDisplay.LayerOffset(SRSortingLayers.Foreground, 100);

                // Each new unlock date is turned into a remaining time right away. A date of None
                // leaves the remaining time unchanged here; the tick clears it.
                tracker.track(carUnlockedOn.subscribeWhileAlive(
                    backing.gameObject,
                    unlockedOnOpt => {
                        unlockedOnDateOpt = unlockedOnOpt;
                        foreach (var unlockedOnDate in unlockedOnDateOpt)
                        {
                            // A date already in the past maps to exactly zero rather than a
                            // negative span, so the readiness check below sees "ready".
                            var alreadyUnlocked = unlockedOnDate < DateTime.Now;
                            remainingUnlockTime.value = alreadyUnlocked 
                                ? 0.seconds().toTimeSpan.some() 
                                : (unlockedOnDate - DateTime.Now).some();
                        }
                    }
                ));

                // Each enable starts another one-second tick bound to this object, until Dispose
                // removes the handler.
                Action tick = () => ASync.EveryXSeconds(1, backing, () => {   // Update this every second
                    if (unlockedOnDateOpt.isNone) remainingUnlockTime.value = Option<TimeSpan>.None;

                    // The tick only recomputes while time is still positive. Once the value
                    // reaches zero or below, it stays there until a new date arrives.
                    foreach (var time in remainingUnlockTime.value)
                    {
                        if (time.TotalSeconds > 0)
                        {
                            foreach (var unlockedOnDate in unlockedOnDateOpt)
                            {
                                remainingUnlockTime.value = (unlockedOnDate - DateTime.Now).some();
                            }
                        }
                    }

                    return true;
                });
                backing.onEnable += tick;
                tracker.track(new Subscription(() => backing.onEnable -= tick));

                tracker.track(RxValOps.zip(remainingUnlockTime, adsAvailable)
                    .subscribeWhileAlive(
                        backing.gameObject,
                        tpl => {
                            var time = tpl._1;
                            var ads = tpl._2;

                            // None counts as not ready. For example, a remaining time of 0 s shows
                            // only the tap-to-unlock button, while 90 s shows buy-with-coins and,
                            // if ads are available, the video button.
                            var readyToUnlock = time.fold(false, a => a.TotalSeconds <= 0);

                            tapToUnlock.gameObject.SetActive(readyToUnlock);
                            buyWithCoins.gameObject.SetActive(!readyToUnlock);
                            watchVideo.gameObject.SetActive(ads && !readyToUnlock);

                            foreach (var timeSpan in time)
                            {
                                // The price is recomputed on every change of remaining time, so it
                                // falls as the countdown runs.
                                backing.coinUnlockText.text = calculateUnlockPrice(timeSpan.toDuration()).s();

                                // The heading and countdown texts are only written when there is a
                                // car to unlock; otherwise they keep their last content.
                                foreach (var car in carToUnlock.value)
                                {
                                    if (readyToUnlock)
                                    {
                                        backing.newCarInTextField.text = "READY!";
                                        backing.newCarInTextField.color = backing.carReadyTextColor;

                                        backing.carCooldownText.text = car.iapData.defaultLanguageListing.title;
                                    }
                                    else
                                    {
                                        backing.newCarInTextField.text = "NEW CAR IN:";
                                        backing.newCarInTextField.color = backing.newCarInTextColor;

                                        backing.carCooldownText.text = formatTime(timeSpan);
                                    }
                                }
                            }
                        }
                    )
                );

                // Swaps the displayed car sprite whenever the target car changes. None leaves the
                // previous sprite shown.
                tracker.track(carToUnlock.subscribeWhileAlive(
                    backing.gameObject,
                    carOpt => {
                        foreach (var car in carOpt)
                        {
                            nextUnlockableCar.setCar(car.prefab);
                        }
                    }
                ));
            }

            /// <summary>
            /// Days are folded into the hour count. For example, 1 day 3 h 5 min gives "27 h 5
            /// min", while 0 h 4 min 9 s gives "4 min 9 s", so seconds only appear under an hour.
            /// </summary>
            private static string formatTime(TimeSpan time)
            {
                int hoursIncludingDays = time.Days * 24 + time.Hours;

                return hoursIncludingDays > 0
                    ? $"{hoursIncludingDays.s()} h {time.Minutes.s()} min"
                    : $"{time.Minutes.s()} min {time.Seconds.s()} s";
            }

            public void Dispose() => tracker.Dispose();
        }

        /// <summary>
        /// Plays the unlock sound on start, switches to the unlock background and fires the
        /// particles. It then shakes the background for 2 seconds, restores the normal sprite and
        /// finally shrinks it away via playDisappear.
        /// </summary>
        public Sequence playUnlockAnimation()
        {
            return DOTween.Sequence()
                    .OnStart(() => onCarUnlock.play())
                    .AppendCallback(() => {
                        background.sprite = unlockBackground;
                    })
                    .AppendCallback(() => onUnlockParticles.Play())
                    .Append(background.transform.DOShakeRotation(2, 90, 10, 90))
                    .AppendCallback(() => {
                        background.sprite = normalBackground;
                    })
                    .Append(playDisappear());
        }

        /// <summary>
        /// Scales the background to zero over 0.25 s. playAppear reverses this back to full scale
        /// over 1 s.
        /// </summary>
        public Tween playDisappear()
        {
            return background.transform.DOScale(Vector3.zero, 0.25f);
        }

        public Tween playAppear()
        {
            return background.transform.DOScale(Vector3.one, 1);
        }

        public Tween playFingerMovement()
        {
            // Moves the pointer by (-20, 20) relative to where it starts, over 1 s, and loops back
            // and forth with no end (-1 loops).
            return fingerPointer.DOLocalMove(new Vector3(-20, 20), 1).SetRelative(true).SetLoops(-1, LoopType.Yoyo);
        }

        /// <summary>
        /// Init subscribes its tick here, so every enable of this object starts a countdown
        /// refresh.
        /// </summary>
        event Action onEnable;
        public void OnEnable() => onEnable?.Invoke();
    }

    /// <summary>
    /// Asset listing a set of car bindings, created from the Unity asset menu.
    /// </summary>
    [CreateAssetMenu(menuName = "Cars Group"), AdvancedInspector.AdvancedInspector]
    public class CarsGroup : ScriptableObject
    {
        [SerializeField, NotNull] CarBinding[] _cars;
        public CarBinding[] cars => _cars;
    }
}
