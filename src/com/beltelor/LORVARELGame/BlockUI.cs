using System.Collections.Generic;
using System.Text;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// Describes a request to block UI; requests combine with +, so the spinner shows if any request
  /// asks for it.
  /// </summary>
  public struct BlockUI : System.IEquatable<BlockUI> {
    public readonly bool showSpinner;

    public BlockUI(bool showSpinner) {
      this.showSpinner = showSpinner;
    }

    public override string ToString() {
      var sb = new StringBuilder("BlockUI");
      sb.Append('[');
      sb.Append($"{nameof(showSpinner)}: {showSpinner}");
      sb.Append(']');
      return sb.ToString();
    }

    /// <summary>
    /// Logical OR: combining with a no-spinner value leaves the other unchanged, and order does not
    /// matter.
    /// </summary>
    public static BlockUI operator +(BlockUI a, BlockUI b) {
      return new BlockUI(a.showSpinner || b.showSpinner);
    }
    
    #region Equality members
    public bool Equals(BlockUI other) {
      return showSpinner == other.showSpinner;
    }

    /// <summary>
    /// A null or any non-BlockUI object is never equal; boxed BlockUI values compare by
    /// showSpinner.
    /// </summary>
    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is BlockUI && Equals((BlockUI) obj);
    }

    public override int GetHashCode() {
      return showSpinner.GetHashCode();
    }

    public static bool operator ==(BlockUI left, BlockUI right) {
      return left.Equals(right);
    }

    public static bool operator !=(BlockUI left, BlockUI right) {
      return !left.Equals(right);
    }

    /// <summary>
    /// Compares only showSpinner, which is currently the whole state, so it agrees with Equals.
    /// </summary>
    private static readonly IEqualityComparer<BlockUI> ShowSpinnerComparerInstance = new ShowSpinnerEqualityComparer();
    private sealed class ShowSpinnerEqualityComparer : IEqualityComparer<BlockUI> {
      public bool Equals(BlockUI x, BlockUI y) { return x.showSpinner == y.showSpinner; }
      public int GetHashCode(BlockUI obj) { return obj.showSpinner.GetHashCode(); }
    }
    public static IEqualityComparer<BlockUI> showSpinnerComparer {
      get { return ShowSpinnerComparerInstance; }
    }
    #endregion
  }
}
