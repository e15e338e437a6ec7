using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame.AdNetworks;

namespace Assets.Code.Controllers.Ads {
  /// <summary>
  /// The editor's ads: no network, each show a dialog saying which ad would be there.
  /// </summary>
  public class GameEditorLORVARELAds : LORVARELAds {
    readonly DialogFactory dialogFactory;

    public GameEditorLORVARELAds(DialogFactory dialogFactory) { this.dialogFactory = dialogFactory; }

    public override bool showInterstitial(ReportAdEvents report) {
      dialogFactory.createShortInfo("Interstitial ad", "Close", ModalDialog.ButtonColor.ORANGE);
      report(AdEvent.Shown);
      return true;
    }
  }
}
