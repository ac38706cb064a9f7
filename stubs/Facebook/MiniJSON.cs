// Stand-in for the JSON helper shipped with the Facebook SDK: the game only names its namespace
// (`using Facebook.MiniJSON;`), so the namespace is all there is.
namespace Facebook.MiniJSON
{
}
