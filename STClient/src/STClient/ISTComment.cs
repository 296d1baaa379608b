namespace STClient
{
    /// <summary>
    /// A comment or rating on a shared page; its text is its ToString.
    /// </summary>
    public interface ISTComment
    {
        string ToString();
    }
}
