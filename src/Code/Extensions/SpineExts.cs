/*
 * Packs two colors into one Spine slot: color1's RGB into R, G, B and color2's RGB into A, u2, v2;
 * both alphas are dropped.
 */
using Spine;
using UnityEngine;

namespace Code.Extensions {
  public static class SpineExts {
    public static void Set2Colors(this Slot slot, Color color1, Color color2) {
      slot.R = color1.r;
      slot.G = color1.g;
      slot.B = color1.b;

      slot.A = color2.r;
      slot.u2 = color2.g;
      slot.v2 = color2.b;
    }
  }
}
