// Stands in for the Unity player's built prefabs of the shop and its dialogs (see Prefabs.cs): the bank (IAP dialog)
// with its plates, the delivered-purchase and standard dialogs with the custom buttons they are built from. The code's
// own components wired as the prefabs wire them, blank children, no art.
using System.Collections.Generic;
using UnityEngine;

public static partial class Prefabs
{
	const float PlateSpacing = 300f;
	const int IAPPlates = 4;

	static partial void PrepareShop()
	{
		IAPDialog();
		CustomButtonPrefab();
		StandardDialogPrefab();
		IAPDeliveredDialogPrefab();
		foreach (string ui in new string[] { "CustomButton", "Dialogs/StandardDialog", "Dialogs/IAPDeliveredDialog" })
		{
			UILayer(Asset(App.uiPath + ui + ".prefab").transform);
		}
	}

	// the bank: App.StartFirstContext makes it before the first context, and it stays frozen until shown
	static void IAPDialog()
	{
		string path = App.uiPath + "IAP/IAPDialog.prefab";
		GameObject prefab = Asset(path);
		if (prefab.GetComponent<IAPDIalog>() != null) return;
		IAPDIalog dialog = prefab.AddComponent<IAPDIalog>();
		dialog.modalOverlay = Child(prefab, "ModalOverlay", path);
		dialog.globalLoading = Child(prefab, "GlobalLoading", path).transform;
		dialog.titleLabel = Child(prefab, "TitleLabel", path).AddComponent<SpriteText>();
		dialog.titleLabel.transform.localPosition = new Vector3(0, 300, 0);
		dialog.freeGemsButtonView = Child(prefab, "FreeGemsButton", path).AddComponent<SimpleSprite>();
		dialog.closeButton = Button(prefab, "CloseButton", path);
		Size(dialog.closeButton, 100, 100, new Vector3(Screen.width / 2f - 100, 300, 0));
		// one plate for each pack of a group, in a row
		dialog.iapPlates = new List<IAPPlate>();
		for (int i = 0; i < IAPPlates; i++)
		{
			string name = "IAPPlate" + (i + 1);
			GameObject go = Child(prefab, name, path);
			go.transform.localPosition = new Vector3((i - (IAPPlates - 1) / 2f) * PlateSpacing, 0, 0);
			string platePath = path + "/" + name;
			IAPPlate plate = go.AddComponent<IAPPlate>();
			plate.quantityLabel = Child(go, "QuantityLabel", platePath).AddComponent<SpriteText>();
			plate.priceLabel = Child(go, "PriceLabel", platePath).AddComponent<SpriteText>();
			plate.discountRibbon = Child(go, "DiscountRibbon", platePath).transform;
			plate.discountLabel = Child(plate.discountRibbon.gameObject, "DiscountLabel", platePath).AddComponent<SpriteText>();
			plate.pictureOffset = Child(go, "PictureOffset", platePath).transform;
			plate.iapPictureSprite = Child(plate.pictureOffset.gameObject, "Picture", platePath).AddComponent<SimpleSprite>();
			plate.overlay = Child(go, "Overlay", platePath);
			plate.loading = Child(plate.overlay, "Loading", platePath).transform;
			plate.buyButton = Button(go, "BuyButton", platePath);
			Size(plate.buyButton, 250, 100, new Vector3(0, -150, 0));
			dialog.iapPlates.Add(plate);
		}
	}

	static void Size(ButtonProcessor button, float width, float height, Vector3 localPosition)
	{
		UIButton uiButton = button.GetComponent<UIButton>();
		uiButton.width = width;
		uiButton.height = height;
		button.transform.localPosition = localPosition;
	}

	// CustomButton.CreateButton's prefab: a button whose view plays an animation named size_colour
	static void CustomButtonPrefab()
	{
		string path = App.uiPath + "CustomButton.prefab";
		GameObject prefab = Asset(path);
		if (prefab.GetComponent<CustomButton>() != null) return;
		prefab.AddComponent<MeshRenderer>();
		prefab.AddComponent<UIButton>();
		SpriteText title = Child(prefab, "Title", path).AddComponent<SpriteText>();
		prefab.AddComponent<ButtonProcessor>();
		CustomButton button = prefab.AddComponent<CustomButton>();
		button.title = title;
		GameObject view = Child(prefab, "View", path);
		view.AddComponent<MeshRenderer>();
		button.view = view.AddComponent<PackedSprite>();
		List<TextureAnim> anims = new List<TextureAnim>();
		foreach (string size in new string[] { "SMALL", "WIDE", "LARGE" })
		{
			foreach (CustomButton.Colour colour in System.Enum.GetValues(typeof(CustomButton.Colour)))
			{
				TextureAnim anim = new TextureAnim();
				anim.name = size + "_" + colour;
				anims.Add(anim);
			}
		}
		button.view.animations = anims.ToArray();
	}

	static string DialogPath(string name)
	{
		return App.uiPath + "Dialogs/" + name + ".prefab";
	}

	// a title, a text, the row of buttons that ShowDialog adds, and a close button
	static void StandardDialogPrefab()
	{
		string path = DialogPath("StandardDialog");
		GameObject prefab = Asset(path);
		if (prefab.GetComponent<StandardDialog>() != null) return;
		StandardDialog dialog = prefab.AddComponent<StandardDialog>();
		dialog.titleText = Child(prefab, "TitleText", path).AddComponent<SpriteText>();
		dialog.titleText.transform.localPosition = new Vector3(0, 200, 0);
		dialog.mainText = Child(prefab, "MainText", path).AddComponent<SpriteText>();
		dialog.mainText.transform.localPosition = new Vector3(0, 50, 0);
		dialog.buttonsAlligner = Child(prefab, "Buttons", path).AddComponent<UISpritesAlligner>();
		dialog.buttonsAlligner.transform.localPosition = new Vector3(0, -200, 0);
		dialog.buttonsAlligner.spacing = 50;
		dialog.closeButton = Button(prefab, "CloseButton", path);
		Size(dialog.closeButton, 100, 100, new Vector3(400, 250, 0));
	}

	// the amount bought with the gem or coin icon, and its ok and close buttons
	static void IAPDeliveredDialogPrefab()
	{
		string path = DialogPath("IAPDeliveredDialog");
		GameObject prefab = Asset(path);
		if (prefab.GetComponent<IAPDeliveredDialog>() != null) return;
		IAPDeliveredDialog dialog = prefab.AddComponent<IAPDeliveredDialog>();
		GameObject background = Child(prefab, "Background", path);
		dialog.CurvesBackgroundIn = background.AddComponent<UIAnimationCurves>();
		GameObject content = Child(prefab, "Content", path);
		dialog.CurvesContentIn = content.AddComponent<UIAnimationCurves>();
		string contentPath = path + "/Content";
		dialog.TitleLabel = Child(content, "TitleLabel", contentPath).AddComponent<SpriteText>();
		dialog.TitleLabel.transform.localPosition = new Vector3(0, 200, 0);
		dialog.MessageLabel = Child(content, "MessageLabel", contentPath).AddComponent<SpriteText>();
		dialog.MessageLabel.transform.localPosition = new Vector3(0, -50, 0);
		dialog.RewardTransform = Child(content, "Reward", contentPath).transform;
		dialog.RewardTransform.localPosition = new Vector3(0, 80, 0);
		string rewardPath = contentPath + "/Reward";
		GameObject reward = dialog.RewardTransform.gameObject;
		dialog.RewardLabel = Child(reward, "RewardLabel", rewardPath).AddComponent<SpriteText>();
		dialog.RewardLabelShadow = Child(reward, "RewardLabelShadow", rewardPath).AddComponent<SpriteText>();
		dialog.GemsIcon = Child(reward, "GemsIcon", rewardPath);
		dialog.CoinsIcon = Child(reward, "CoinsIcon", rewardPath);
		ButtonProcessor ok = Button(content, "OkButton", contentPath);
		Size(ok, 250, 100, new Vector3(0, -200, 0));
		dialog.OkButton = ok.GetComponent<UIButton>();
		ButtonProcessor close = Button(content, "CloseButton", contentPath);
		Size(close, 100, 100, new Vector3(400, 250, 0));
		dialog.CloseButton = close.GetComponent<UIButton>();
	}
}
