using System.IO;
using com.beltelor.CalroRa.Functional;

namespace com.beltelor.CalroRa.Data {
  /// <summary>
  /// Writes a value as bytes and reads it back; None when the bytes do not hold one.
  /// </summary>
  public interface ISerializedRW<A> {
    void serialize(BinaryWriter w, A a);
    Option<A> deserialize(BinaryReader r);
  }

  /// <summary>
  /// Readers-writers for plain values, and combinators that build them for compound ones.
  /// </summary>
  public static partial class SerializedRW {
    public static readonly ISerializedRW<string> str = new Lambda<string>((w, s) => w.Write(s), r => F.some(r.ReadString()));

    /// <summary>
    /// Both values, a first.
    /// </summary>
    public static ISerializedRW<System.Tpl<A, B>> and<A, B>(ISerializedRW<A> a, ISerializedRW<B> b) =>
      new Lambda<System.Tpl<A, B>>(
        (w, t) => { a.serialize(w, t._1); b.serialize(w, t._2); },
        r => a.deserialize(r).flatMap(va => b.deserialize(r).map(vb => F.t(va, vb)))
      );

    /// <summary>
    /// Stored as A; reading gives None when deserializeMapper does.
    /// </summary>
    public static ISerializedRW<B> map<A, B>(
      ISerializedRW<A> rw, Fn<A, Option<B>> deserializeMapper, Fn<B, A> serializeMapper
    ) => new Lambda<B>(
      (w, b) => rw.serialize(w, serializeMapper(b)),
      r => rw.deserialize(r).flatMap(deserializeMapper)
    );

    /// <summary>
    /// A flag, then the value when there is one.
    /// </summary>
    public static ISerializedRW<Option<A>> opt<A>(ISerializedRW<A> rw) => new Lambda<Option<A>>(
      (w, o) => { w.Write(o.isSome); if (o.isSome) rw.serialize(w, o.get); },
      r => r.ReadBoolean() ? rw.deserialize(r).map(a => F.some(a)) : F.some(Option<A>.None)
    );

    class Lambda<A> : ISerializedRW<A> {
      readonly Act<BinaryWriter, A> write;
      readonly Fn<BinaryReader, Option<A>> read;

      public Lambda(Act<BinaryWriter, A> write, Fn<BinaryReader, Option<A>> read) {
        this.write = write;
        this.read = read;
      }

      public void serialize(BinaryWriter w, A a) => write(w, a);
      public Option<A> deserialize(BinaryReader r) => read(r);
    }
  }
}
