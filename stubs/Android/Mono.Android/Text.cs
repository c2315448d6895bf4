// Stand-in for Mono.Android's Android.Text.Method: the movement method that makes links in a
// TextView tappable.
namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    public class LinkMovementMethod : IMovementMethod
    {
    }
}
