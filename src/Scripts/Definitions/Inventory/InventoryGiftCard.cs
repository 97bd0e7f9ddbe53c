/*
 * Shows a gift card whose avatar is the gift sender's picture. The constructor looks up the
 * picture URL from the sender's name. CreateContent adds a placeholder avatar and, if the URL is
 * not empty, starts a load and subscribes to the loader's event. The handler then swaps in the
 * loaded texture and overlays a tinted highlight.
 */
using UnityEngine;

public class InventoryGiftCard : InventoryItemCard
{
    string pictureUrl;
    ColoredElement2D pictureHolder;

    #region Constructor
    public InventoryGiftCard(AEStoreItem dataItem, string clickId, bool withButtons = true) :
        base(dataItem, clickId, withButtons)
    {
        AEGiftItem gift = dataItem as AEGiftItem;
        string fromName = gift.transaction.fromUserName;

        pictureUrl = GRPCore.Instance.socialNetworkingManager.gigya.GetFriendPictureUrlFromName(fromName);
    }

    #endregion

    public override void CreateContent()
    {
        // This guard stops repeated calls from adding a second avatar or a second event
        // subscription.
        if (isCreated)
        {
            return;
        }

        base.CreateContent();

        pictureHolder = new ColoredElement2D();
        pictureHolder.InitElement2D(new Vector2(sideSpacing + 10 + 161, 25), GRPCore.Instance.textureLoader["Ava_inlog"]);
        background.addChild(pictureHolder);

        if (pictureUrl != string.Empty)
        {
            GRPCore.Instance.socialNetworkingManager.pictureLoader.LoadPicture(pictureUrl);

            GRPCore.Instance.socialNetworkingManager.pictureLoader.onPictureLoaded += onPictureLoaded;
        }
    }

    void onPictureLoaded(Texture2D loadedPicture, string url)
    {
        // The loader's event fires for every request, so pictures for other URLs are ignored.
        // Unsubscribing only on a match keeps this handler waiting for its own picture.
        if (url != pictureUrl) return;

        GRPCore.Instance.socialNetworkingManager.pictureLoader.onPictureLoaded -= onPictureLoaded;

        if (loadedPicture.isBogus())
        {
            loadedPicture = MainMenuGigyaHelper.Instance.defaultFacebook;
        }

        pictureHolder.texture = loadedPicture;

        ColoredElement2D pictureHighlight = new ColoredElement2D();
        pictureHighlight.InitElement2D(Vector2.zero, GRPCore.Instance.textureLoader["avatar_gift_bg"]);
        // Sizing the highlight to the holder's width makes it a square frame over the avatar.
        pictureHighlight.width = pictureHighlight.height = pictureHolder.width;
        pictureHighlight.color = ColorHelper.HexToColor("0x00a1de");
        pictureHolder.addChild(pictureHighlight);
    }
}
