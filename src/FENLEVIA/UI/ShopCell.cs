/*
 * Keeps one shop row's product id and kind, set by PreInitShopCell, and on press hands that id to
 * BillingManager2 to buy; SetPrice can refresh the price text on its own.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace FENLEVIA.UI
{
    /// <summary>
    /// One product row of the shop; pressing it buys the product.
    /// </summary>
    public class ShopCell : MonoBehaviour
    {
        [SerializeField] private Text nameText;
        [SerializeField] private Text priceText;

        private ShopCellType cellType;
        private string productID;

        public void PreInitShopCell(ShopCellType cellType, string productName, string price, string productID)
        {
            this.cellType = cellType;
            this.productID = productID;
            nameText.text = productName;
            SetPrice(price);
        }

        public void SetPrice(string price)
        {
            priceText.text = price;
        }

        public void OnPressedShopCell()
        {
            // productID is set only by PreInitShopCell, so that must run before a press; only
            // AdRemove is bought as non-consumable, and every coin pack as consumable.
            BillingManager2.Instance.BuyItem(productID,
                cellType == ShopCellType.AdRemove ? ProductType.NonConsumable : ProductType.Consumable);
        }
    }

    public enum ShopCellType
    {
        Coin,
        ManyCoin,
        SoManyCoin,
        AdRemove
    }
}
