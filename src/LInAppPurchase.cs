/*
 * Sells three consumable packages through Unity IAP and credits them through the game server.
 * ShowLayer registers the products and starts initialization. OnInitialized keeps the store
 * controller that OnPurchaseClicked needs and asks the Apple extension to restore transactions.
 * ProcessPurchase sends a completed purchase's receipt payload to the server. The server's
 * AppPurchase reply updates the stored coin balance, shows a popup and records the amount for
 * analytics.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Purchasing;

/// <summary>
/// Matches the top-level fields of the Unity IAP receipt JSON; only Payload is forwarded.
/// </summary>
[Serializable]
public class UnitIAPModel
{
    public string Store;
    public string TransactionID;
    public string Payload;
}

public class LInAppPurchase : UILayer, IStoreListener
{
    IStoreController controller;
    IExtensionProvider extensions;

    string currentPackageId;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        // Runs on every show, so the store is initialized again each time the layer opens.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        
        WebServiceController.Instance.OnWebServiceResponse += OnWebServiceResponse;

        builder.AddProduct("purchase_package_1", ProductType.Consumable);
        builder.AddProduct("purchase_package_2", ProductType.Consumable);
        builder.AddProduct("purchase_package_3", ProductType.Consumable);
        
        // Initialization is asynchronous, and controller stays unset until OnInitialized runs.
        UnityPurchasing.Initialize(this, builder);
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
    }

    public override void HideLayer()
    {
        base.HideLayer();
        WebServiceController.Instance.OnWebServiceResponse -= OnWebServiceResponse;

    }

    public void OnPurchaseClicked(string productId)
    {
        controller.InitiatePurchase(productId);
    }

    void OnWebServiceResponse(WebServiceCode.Code code, WebServiceStatus.Status status, string data, string baseData)
    {
        if (status == WebServiceStatus.Status.OK)
        {
            switch (code)
            {
                case WebServiceCode.Code.AppPurchase:
                    UILayerController.Instance.HideLoading();
                    
                    WSBaseResponse baseRes = JsonUtility.FromJson<WSBaseResponse>(baseData);
                    // Coins, popup and analytics happen only when the status is OK and error is 0.
                    if (baseRes.error == 0)
                    {
                        MPurchase mPurchase = JsonUtility.FromJson<MPurchase>(data);
                        Database.Instance.UpdateUserCoin(mPurchase.userMoney);
                        LPopup.OpenPopup("THÔNG BÁO",
                            baseRes.message,
                            true);
                        
                        XOAnalyticsManager.Instance.TrackPurchase(mPurchase.moneyAdd);
                    }
                    
                    break;
            }
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) =>
        {
            if (result)
            {
            }
            else
            {
                // A failed restore closes the store before showing the message.
                Close();
                LPopup.OpenPopup("THÔNG BÁO",
                    $"Không có vật phẩm nào để mua!",
                    true);
                
            }
        });
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        try
        {
            UnitIAPModel temp = JsonUtility.FromJson<UnitIAPModel>(e.purchasedProduct.receipt);
            SendRequest.SendIAPComplete(temp.Payload);
        }
        catch (Exception)
        {
            LPopup.OpenPopup("THÔNG BÁO",
                $"Không mua được vật phẩm này! Xin vui lòng thử lại hoạc thông báo với nhà sản xuất!",
                true);
        }

        // Returned in both branches, so Unity IAP treats the transaction as finished even when the
        // payload could not be read.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
    }
}
