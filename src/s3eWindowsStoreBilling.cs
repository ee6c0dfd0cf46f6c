/*
 * Connects native store billing to the phone marketplace. The constructor registers this object
 * and a native interface under "s3eWindowsStoreBilling". IsTrial reads the license state, BuyFull
 * opens the marketplace page, and ParseReceiptXML copies a receipt's fields into a native data
 * object. The parse returns 0 on success, -2 when no Receipt element is found, and -1 when reading
 * the receipt throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;


// WP7 specific libs
using Microsoft.Xna.Framework;

using System.Windows;
using System.Windows.Controls;



using Microsoft.Xna.Framework.Media;

using Microsoft.Phone.Tasks;


using Microsoft.Phone.Marketplace;

using System.Xml.Linq;


using s3e_native;

namespace Evnoren.App
{
    internal class s3eWindowsStoreBilling : IManageds3eWindowsStoreBillingAPI
    {
        s3eAPIManager                    m_APIManager;
        
        // WP7 raw media handling code - for the programatic objects hierarchy (exclude UI-Layout xml)
        s3eWindowsStoreBillingShim           m_Shim;
        s3eWindowsStoreBillingNativeInterface m_Native;

        MainPage                       m_Page;

        public s3eWindowsStoreBilling(s3eAPIManager apiManager, MainPage mainPage)
        {

            m_Page = mainPage;
            
            m_APIManager = apiManager;
            m_APIManager.RegisterManagedAPI("s3eWindowsStoreBilling", this);
            
            m_Native = new s3eWindowsStoreBillingNativeInterface();
            m_APIManager.RegisterNativeAPI("s3eWindowsStoreBilling",m_Native);
        
            m_Shim = new s3eWindowsStoreBillingShim(); 
            m_Shim.Init(this);

        }


        bool ValidateReceipt(string certificateId)
        {
		   return false;
        }

        public bool IsTrial()
        {
           return m_LicenseInfo.IsTrial(); 
        }

        public void BuyFull()
        {
            // Returns as soon as the task is shown; nothing here reports whether a purchase
            // happened.
            m_MarketPlaceDetailTask.Show();
        }

        public int ParseReceiptXML(CProductReceiptDataRT data, string xmlreceipt)
        {
            int returnVal = 0;

            // Parse runs outside the try, so text that is not well-formed XML throws to the caller
            // instead of returning -1.
            XDocument document = XDocument.Parse(xmlreceipt);

            XNamespace nsCore = "http://schemas.zune.net/commerce/2009/01";
            XNamespace nsReceipt = "http://schemas.microsoft.com/windows/2012/store/receipt";

            try
            {
                IEnumerable<XElement> receipts = null;
                if (document != null)
                {
                    // When present, Receipt elements are searched for below the core-namespace
                    // ReceiptCollection, matching on both namespace and local name.
                    XElement receiptCollection = document.Root.Element(nsCore + "ReceiptCollection");
                    if (receiptCollection != null)
                    {
                        receipts = receiptCollection.Descendants(nsReceipt + "Receipt").ToList();
                    }
                    else   //  the receipt may not have a enclosing element depending on how it was retrieved.
                    {
                        receipts = document.Descendants(nsReceipt + "Receipt");
                    }
                }

                int count = 0;
                if (receipts != null)
                {
                    // The count decides the -2 case. The loop below reads only the first receipt,
                    // because every path through it ends in break.
                    count = receipts.Count();

                    foreach (XElement receipt in receipts)
                    {
                        // A missing attribute makes Value throw NullReferenceException, which is
                        // caught below as -1; setters already called keep their values.
                        data.SetCertificateId(receipt.Attribute("CertificateId").Value);

                        XElement productReceipt = receipt.Element(nsReceipt + "ProductReceipt");
                        // A receipt without ProductReceipt stops here with only the certificate id
                        // set, and the method still returns 0.
                        if (productReceipt == null) break;
                        data.SetId(productReceipt.Attribute("Id").Value);
                        data.SetAppId(productReceipt.Attribute("AppId").Value);

                        string ProductId = productReceipt.Attribute("ProductId").Value;

                        data.SetProductId(productReceipt.Attribute("ProductId").Value);
                        data.SetPurchasePrice(productReceipt.Attribute("PurchasePrice").Value);
                        data.SetPurchaseDate(productReceipt.Attribute("PurchaseDate").Value);
                        data.SetPublisherUserId(productReceipt.Attribute("PublisherUserId").Value);
                        data.SetPublisherDeviceId(productReceipt.Attribute("PublisherDeviceId").Value);
                        data.SetMicrosoftProductId(productReceipt.Attribute("MicrosoftProductId").Value);

                        string type = productReceipt.Attribute("ProductType").Value;
                        // The comparison is case-sensitive: "Durable" gives type 1, while
                        // "Consumable" or any other value, including "durable", gives 2.
                        if (string.Compare(type, "Durable") == 0) data.SetProductType(1);
                        else data.SetProductType(2);
                        break;

                    }
                }

                if (count == 0)
                {
                    returnVal = -2;
                }

            }
            catch
            {
                returnVal = -1;
            }
            return returnVal;
        }


        /// <summary>
        /// Static, so every instance shares one license object.
        /// </summary>
        private static LicenseInformation m_LicenseInfo = new LicenseInformation();
        private MarketplaceDetailTask m_MarketPlaceDetailTask = new MarketplaceDetailTask();

    }

}
