using System.Collections;
using System.Collections.Generic;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Collection {
  /// <summary>
  /// A one-to-one map, looked up from either side.
  /// </summary>
  public class BiMap<A, B> : IEnumerable<KeyValuePair<A, B>> {
    readonly Dictionary<A, B> forward = new Dictionary<A, B>();
    readonly Dictionary<B, A> backward = new Dictionary<B, A>();

    /// <summary>
    /// Throws when either side is already there.
    /// </summary>
    public void Add(A a, B b) {
      forward.Add(a, b);
      backward.Add(b, a);
    }

    public B this[A a] => forward[a];

    /// <summary>
    /// The A that maps to b, if any.
    /// </summary>
    public Option<A> get(B b) => backward.TryGetValue(b, out var a) ? F.some(a) : Option<A>.None;

    public IEnumerator<KeyValuePair<A, B>> GetEnumerator() => forward.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
