namespace com.beltelor.CalroRa.Functional {
  /// <summary>
  /// One of two values: Left (by custom the failure) or Right (the success).
  /// </summary>
  public struct Either<A, B> {
    readonly A left;
    readonly B right;
    /// <summary>
    /// Only isLeft tells the sides apart, so a default Either reads as Right holding a default
    /// value.
    /// </summary>
    public readonly bool isLeft;

    Either(A left, B right, bool isLeft) {
      this.left = left;
      this.right = right;
      this.isLeft = isLeft;
    }

    /// <summary>
    /// The side that isn't used stays default.
    /// </summary>
    public static Either<A, B> Left(A a) => new Either<A, B>(a, default, true);
    public static Either<A, B> Right(B b) => new Either<A, B>(default, b, false);

    public bool isRight => !isLeft;
    public Option<A> leftValue => isLeft ? F.some(left) : Option<A>.None;
    public Option<B> rightValue => isLeft ? Option<B>.None : F.some(right);

    public Either<C, B> mapLeft<C>(Fn<A, C> mapper) =>
      isLeft ? Either<C, B>.Left(mapper(left)) : Either<C, B>.Right(right);
    public Either<A, C> mapRight<C>(Fn<B, C> mapper) =>
      isLeft ? Either<A, C>.Left(left) : Either<A, C>.Right(mapper(right));
    /// <summary>
    /// A Left passes through as it is and mapper is not called.
    /// </summary>
    public Either<A, C> flatMapRight<C>(Fn<B, Either<A, C>> mapper) =>
      isLeft ? Either<A, C>.Left(left) : mapper(right);
    /// <summary>
    /// Maps whichever side is there.
    /// </summary>
    public Either<C, D> map<C, D>(Fn<A, C> leftMapper, Fn<B, D> rightMapper) =>
      isLeft ? Either<C, D>.Left(leftMapper(left)) : Either<C, D>.Right(rightMapper(right));

    public override string ToString() => isLeft ? $"Left({left})" : $"Right({right})";
  }
}
