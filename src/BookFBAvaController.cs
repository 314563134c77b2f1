/*
 * Passes the image URL and id to the assigned loader; does nothing when no loader is set.
 */
using HM;
using UnityEngine;

public class BookFBAvaController : MonoBehaviour
{
    public AsyncImageLoader loader;

    public void LoadImage(string imgUrl, string fbid)
    {
        if (loader != null)
        {
            loader.LoadImage(imgUrl, fbid, true);
        }
        
    }
}
