namespace SensorView
{
    /// <summary>
    /// Represents a method that accepts no parameters and returns no value.
    /// </summary>
    public delegate void Action();

    /// <summary>
    /// Represents a method that generates an output object when invoked.
    /// </summary>
    /// <typeparam name="TOut">The return type of the method, i.e. output type of the generator.</typeparam>
    /// <returns>The object whose generation is being represented.</returns>
    public delegate TOut Generator<TOut>();

    /// <summary>
    /// Represents a method that accepts two parameters.
    /// </summary>
    /// <typeparam name="T1">The type of the first parameter.</typeparam>
    /// <typeparam name="T2">The type of the second parameter.</typeparam>
    /// <param name="t1">The first argument of the method.</param>
    /// <param name="t2">The second argument of the method.</param>
    public delegate void Action<T1, T2>(T1 t1, T2 t2);
}
