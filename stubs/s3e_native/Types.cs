// Stand-in for the engine's value types: key codes, pointer actions, page orientations, UI-thread runnables and store receipts.
using System;
using System.Threading;

namespace s3e_native
{
    /// <summary>
    /// Engine key codes; s3eKeyFirst means "unmapped". The app sends 82 (camera) and 126 (back) raw,
    /// so no member takes those values.
    /// </summary>
    public enum s3eKeyEnum
    {
        s3eKeyFirst = 0,
        s3eKeyBackspace, s3eKeyTab, s3eKeyEnter, s3eKeyLeftShift, s3eKeyLeftControl, s3eKeyLeftAlt, s3eKeyCapsLock,
        s3eKeyEsc, s3eKeySpace, s3eKeyPageUp, s3eKeyPageDown, s3eKeyEnd, s3eKeyHome,
        s3eKeyLeft, s3eKeyUp, s3eKeyRight, s3eKeyDown, s3eKeyInsert, s3eKeyDelete,
        s3eKey0 = 20, s3eKey1, s3eKey2, s3eKey3, s3eKey4, s3eKey5, s3eKey6, s3eKey7, s3eKey8, s3eKey9,
        s3eKeyA = 30, s3eKeyB, s3eKeyC, s3eKeyD, s3eKeyE, s3eKeyF, s3eKeyG, s3eKeyH, s3eKeyI, s3eKeyJ, s3eKeyK, s3eKeyL, s3eKeyM,
        s3eKeyN, s3eKeyO, s3eKeyP, s3eKeyQ, s3eKeyR, s3eKeyS, s3eKeyT, s3eKeyU, s3eKeyV, s3eKeyW, s3eKeyX, s3eKeyY, s3eKeyZ,
        s3eKeyNP0 = 56, s3eKeyNP1, s3eKeyNP2, s3eKeyNP3, s3eKeyNP4, s3eKeyNP5, s3eKeyNP6, s3eKeyNP7, s3eKeyNP8, s3eKeyNP9,
        s3eKeyStar = 66, s3eKeyAdd, s3eKeyDash, s3eKeyDot, s3eKeyFSlash, s3eKeyHash, s3eKeyComma, s3eKeyApostrophe,
        s3eKeySemiColon, s3eKeyEqual, s3eKeyLeftSquare, s3eKeyBSlash, s3eKeyRightSquare, s3eKeyTilde, s3eKeyAt,
        // 81 and 82 are skipped.
        s3eKeyF1 = 83, s3eKeyF2, s3eKeyF3, s3eKeyF4, s3eKeyF5, s3eKeyF6, s3eKeyF7, s3eKeyF8, s3eKeyF9, s3eKeyF10, s3eKeyF11, s3eKeyF12,
    }

    public enum s3ePointerUpdateAction
    {
        S3E_POINTER_UPDATE_PRESSED = 0,
        S3E_POINTER_UPDATE_RELEASED = 1,
        S3E_POINTER_UPDATE_MOTION = 2,
    }

    /// <summary>Same names and values as Microsoft.Phone.Controls.PageOrientation.</summary>
    public enum Win8PageOrientation
    {
        None = 0,
        Portrait = 1,
        Landscape = 2,
        PortraitUp = 5,
        PortraitDown = 9,
        LandscapeLeft = 18,
        LandscapeRight = 34,
    }

    /// <summary>Work the engine hands to s3eThread.RunOnUIThread.</summary>
    public class s3eUIThreadRunnable
    {
        /// <summary>
        /// In this stub, Run only prints the name of the thread it runs on, which the tests check;
        /// it carries none of the engine's work.
        /// </summary>
        public void Run()
        {
            Console.WriteLine("runnable ran on thread " + Thread.CurrentThread.Name);
        }
    }

    public class CProductReceiptDataRT
    {
        private string m_CertificateId, m_Id, m_AppId, m_ProductId, m_PurchasePrice, m_PurchaseDate;
        private string m_PublisherUserId, m_PublisherDeviceId, m_MicrosoftProductId;
        private int m_ProductType;

        public void SetCertificateId(string value) { m_CertificateId = value; }
        public void SetId(string value) { m_Id = value; }
        public void SetAppId(string value) { m_AppId = value; }
        public void SetProductId(string value) { m_ProductId = value; }
        public void SetPurchasePrice(string value) { m_PurchasePrice = value; }
        public void SetPurchaseDate(string value) { m_PurchaseDate = value; }
        public void SetPublisherUserId(string value) { m_PublisherUserId = value; }
        public void SetPublisherDeviceId(string value) { m_PublisherDeviceId = value; }
        public void SetMicrosoftProductId(string value) { m_MicrosoftProductId = value; }
        public void SetProductType(int value) { m_ProductType = value; }

        public override string ToString()
        {
            return "CertificateId=" + Engine.Format(m_CertificateId) + " Id=" + Engine.Format(m_Id) + " AppId=" + Engine.Format(m_AppId)
                + " ProductId=" + Engine.Format(m_ProductId) + " PurchasePrice=" + Engine.Format(m_PurchasePrice)
                + " PurchaseDate=" + Engine.Format(m_PurchaseDate) + " PublisherUserId=" + Engine.Format(m_PublisherUserId)
                + " PublisherDeviceId=" + Engine.Format(m_PublisherDeviceId) + " MicrosoftProductId=" + Engine.Format(m_MicrosoftProductId)
                + " ProductType=" + m_ProductType;
        }
    }
}
