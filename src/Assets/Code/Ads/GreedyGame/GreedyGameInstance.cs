using com.beltelor.CalroRa.Concurrent;
using com.beltelor.CalroRa.Functional;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  /// <summary>
  /// What the game asks of the GreedyGame SDK: look for a campaign, give a unit's texture.
  /// </summary>
  public interface IGreedyGameAgent {
    void init(Act<bool> onCampaignAvailable);
    Option<Texture2D> unitTexture(string unitId);
  }

  /// <summary>
  /// The SDK's own agent.
  /// </summary>
  public class RealGreedyGameAgent : IGreedyGameAgent {
    readonly global::GreedyGame.Runtime.GreedyGameAgent agent;

    public RealGreedyGameAgent(global::GreedyGame.Runtime.GreedyGameAgent agent) { this.agent = agent; }

    public void init(Act<bool> onCampaignAvailable) => agent.init(available => onCampaignAvailable(available));
    public Option<Texture2D> unitTexture(string unitId) => F.opt(agent.getNativeUnitTexture(unitId));
  }

  /// <summary>
  /// GreedyGame started: it looks for a campaign once, when created.
  /// </summary>
  public class GreedyGameInstance {
    readonly IGreedyGameAgent agent;
    /// <summary>
    /// Completes with whether a campaign was found.
    /// </summary>
    public readonly Future<bool> campaignAvailable;

    public GreedyGameInstance(IGreedyGameAgent agent) {
      this.agent = agent;
      campaignAvailable = Future<bool>.async(out var promise);
      agent.init(available => promise.complete(available));
    }

    /// <summary>
    /// The unit's campaign texture; never completes when there is no campaign or texture.
    /// </summary>
    public Future<Texture2D> unitTexture(string unitId) {
      var result = Future<Texture2D>.async(out var promise);
      campaignAvailable.onComplete(available => {
        if (available) foreach (var texture in agent.unitTexture(unitId)) promise.complete(texture);
      });
      return result;
    }
  }

  /// <summary>
  /// The game's GreedyGame ads: a campaign's texture in place of the main logo.
  /// </summary>
  public class GreedyGameLORVARELManager {
    public const string MAIN_LOGO_UNIT = "unit-main-logo";

    public readonly GreedyGameInstance instance;
    public readonly Future<Texture2D> mainLogoF;

    public GreedyGameLORVARELManager(GreedyGameInstance instance, GreedyGameValues values) {
      this.instance = instance;
      mainLogoF = instance.unitTexture(MAIN_LOGO_UNIT);
    }

    public override string ToString() => $"{nameof(GreedyGameLORVARELManager)}(mainLogo: {mainLogoF})";
  }
}
