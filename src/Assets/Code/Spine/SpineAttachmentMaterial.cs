/*
 * Swaps the material behind Spine attachments for one derived from a prototype material while
 * keeping the attachment's texture. Each attachment's first-seen atlas region is remembered in a
 * static dictionary, and every conversion starts from that region, so repeated calls with
 * different prototypes do not stack on an already converted region. Materials are obtained from a
 * static cache keyed by the original material's instance ID.
 */
using com.beltelor.CalroRa.Extensions;
using System.Collections.Generic;
using com.beltelor.CalroRa.Logger;
using Assets.Code.Utils;
using Code.SR.Model.UI.SpineAlpha;
using UnityEngine;

namespace Assets.Code.Spine
{
  using Spine = global::Spine;

  public class SpineAttachmentMaterial
  {
    static MaterialCache<int> matCache = new MaterialCache<int>((mat, _) => { });
    static Dictionary<Spine.Attachment, Spine.AtlasRegion> originalAttachmentRegions = new Dictionary<Spine.Attachment, Spine.AtlasRegion>();

    public static void attachmentUpdateMaterial(Spine.Attachment attachment, Material materialPrototype)
    {
      if (!originalAttachmentRegions.ContainsKey(attachment))
      {
        // A null region is stored too, so attachments of other types, or without a region, are
        // skipped on every later call.
        originalAttachmentRegions.Add(attachment, attachmentGetAtlasRegion(attachment));
      }
      var originalRegion = originalAttachmentRegions[attachment];
      if (originalRegion == null) return;
      attachmentSetAtlasRegion(attachment, convertRegion(originalRegion, materialPrototype));
    }

    public static Spine.AtlasRegion convertRegion(Spine.AtlasRegion originalRegion, Material materialPrototype)
    {
      var material = convertMaterial((Material)originalRegion.page.rendererObject, materialPrototype);
      // Only the page's rendererObject is filled in on the new region.
      return new Spine.AtlasRegion
      {
        page = new Spine.AtlasPage
        {
          rendererObject = material
        }
      };
    }

    public static Material convertMaterial(Material originalMaterial, Material materialPrototype)
    {
      var originalMatID = originalMaterial.GetInstanceID();
      // Keyed by the original material's instance ID, so each source material maps to its own
      // entry.
      var material = matCache.add(materialPrototype, originalMatID);
      // The prototype-based material receives the original's texture.
      material.mainTexture = originalMaterial.mainTexture;
      return material;
    }

    static Spine.AtlasRegion attachmentGetAtlasRegion(Spine.Attachment attachment)
    {

      // Only region and mesh attachments yield an atlas region here; any other kind, or null,
      // yields null.
      if (attachment == null)
      {
        return null;
      }
      else if(attachment is Spine.RegionAttachment)
      {
        var regionAttachment = (Spine.RegionAttachment)attachment;
        return (Spine.AtlasRegion)regionAttachment.RendererObject;
      }
      else if(attachment is Spine.MeshAttachment)
      {
        var meshAttachment = (Spine.MeshAttachment)attachment;
        return (Spine.AtlasRegion)meshAttachment.RendererObject;
      }
      else
      {
        return null;
      }
    }

    static void attachmentSetAtlasRegion(Spine.Attachment attachment, Spine.AtlasRegion region)
    {
      if (attachment == null)
      {
        return;
      }
      else if (attachment is Spine.RegionAttachment)
      {
        var regionAttachment = (Spine.RegionAttachment)attachment;
        regionAttachment.RendererObject = region;
      }
      else if (attachment is Spine.MeshAttachment)
      {
        var meshAttachment = (Spine.MeshAttachment)attachment;
        meshAttachment.RendererObject = region;
      }
    }
  }
}
