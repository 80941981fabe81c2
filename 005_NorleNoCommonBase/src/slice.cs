namespace NorleNo.Common.Base
{
  /// <summary>
  /// A slice is a ranged view into a stack.  The C# syntax isn't as clean as it is in c++, since it does not support
  /// [i] based lookup on object references (structs only).
  /// From the above structure, you'd have to say:
  /// 
  /// stackRef.get_stack.get_range[i]
  /// 
  /// This seems like it would also cause problems with the disposal pattern of stacks
  /// </summary>
  public class slice<T>
  {
    /// <summary>
    /// Reference to stack
    /// </summary>
    private stack<T> stack_;

    /// <summary>
    /// Offset into the stack
    /// </summary>
    private int range_;

    /// <summary>
    /// This method provides 1-based indexing into the owned slice
    /// </summary>
    public T this[int i]
    {
      // Indexing counts down from range_, so this[1] is stack_[range_ - 1] and this[range_] is
      // stack_[0].
      get { return stack_[range_ - i]; }
    }

    /// <summary>
    /// Constructor stores the associated date
    /// </summary>
    /// <param name="stack">Associated stack</param>
    /// <param name="range">Associated offset into the stack</param>
    public slice(stack<T> stack, int range)
    {
      // The slice keeps a reference to the stack, not a copy, so later pushes and pops move what
      // each index returns.
      stack_ = stack;
      range_ = range;
    }
  }
}
