namespace SensorView
{
    /// <summary>
    ///     Increments accumulated values, allowing you to modify the folded result.
    /// </summary>
    /// <typeparam name="TValue">The data type of the accumulated value.</typeparam>
    /// <typeparam name="TObject">The data type of the object to fold.</typeparam>
    /// <param name="seed">The accumulated value of the previous iteration.</param>
    /// <param name="obj">The object to fold.</param>
    /// <returns>The new folded value, containing the accumulated value previously returned in the previous invocation.</returns>
    public delegate TValue FoldDelegate<TValue, TObject>(TValue seed, TObject obj);
}
