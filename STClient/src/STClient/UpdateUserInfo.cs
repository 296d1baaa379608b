/*
 * Delegate type for callbacks that take a nickname string and return nothing.
 */
namespace STClient
{
    public delegate void UpdateUserInfo(string nickName);
}
