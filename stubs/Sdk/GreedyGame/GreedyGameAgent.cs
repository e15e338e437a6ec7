// Stand-in for the GreedyGame SDK's agent (native ads drawn into the game's own textures). There is
// no ad server: a campaign is always available, and its unit textures are blank placeholders.
using System;
using UnityEngine;

namespace GreedyGame.Runtime {
  public class GreedyGameAgent {
    public static readonly GreedyGameAgent Instance = new GreedyGameAgent();

    bool available;

    /// <summary>
    /// Looks for a campaign and tells the listener whether one is there.
    /// </summary>
    public void init(Action<bool> onCampaignAvailable) {
      available = true;
      onCampaignAvailable(available);
    }

    /// <summary>
    /// The campaign's texture for the unit; null without a campaign.
    /// </summary>
    public Texture2D getNativeUnitTexture(string unitId) =>
      available ? new Texture2D(256, 256) { name = unitId } : null;
  }
}
