namespace JalteTo.Mobile.Core.Behaviors
{
    /// <summary>
    /// Makes the #hashtags of a label tappable: a tap runs Command with the tapped hashtag.
    /// </summary>
    public class HashtagTappedBehavior : PatternTappedBehavior
    {
        public HashtagTappedBehavior()
        {
            SearchText = "#";
        }
    }
}
