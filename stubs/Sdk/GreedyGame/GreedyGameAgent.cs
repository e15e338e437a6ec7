// Stand-in for the GreedyGame SDK's agent (native ads drawn into the game's own textures). There is
// no ad server: a campaign is available unless a test says otherwise, and its unit textures are
// blank placeholders.
using System;
using UnityEngine;

namespace GreedyGame.Runtime {
  public class GreedyGameAgent {
    public static readonly GreedyGameAgent Instance = new GreedyGameAgent();

    /// <summary>
    /// Whether the next init finds a campaign (a test may set it false for no-fill).
    /// </summary>
    public static bool campaignAvailable = true;

    bool available;

    /// <summary>
    /// Looks for a campaign and tells the listener whether one is there.
    /// </summary>
    public void init(Action<bool> onCampaignAvailable) {
      available = campaignAvailable;
      onCampaignAvailable(available);
    }

    /// <summary>
    /// The campaign's texture for the unit; null without a campaign.
    /// </summary>
    public Texture2D getNativeUnitTexture(string unitId) =>
      available ? new Texture2D(256, 256) { name = unitId } : null;
  }
}
