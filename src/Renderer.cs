/*
 * Gives native rendering code the screen size and orientation. The constructor registers this
 * object and a new RendererNativeInterface under the name "Renderer", and MainPage fetches that
 * native object by the same name to forward orientation changes. Width, height and orientation are
 * read from MainPage, and orientation locks are passed back to it.
 */
using System.Windows;
using System.Windows.Controls;

// WP7 specific libs
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using s3e_native;


namespace Evnoren.App
{
    internal class Renderer : IManagedRendererAPI
    {
        s3eAPIManager m_APIManager;
        
        // WP7 raw media handling code - for the programatic objects hierarchy (exclude UI-Layout xml)
        RendererShim           m_Shim;
        RendererNativeInterface m_Native;

        MainPage                       m_Page;

        public Renderer(s3eAPIManager apiManager,  MainPage mainPage)
        {

            m_APIManager = apiManager;
            m_APIManager.RegisterManagedAPI("Renderer", this);
            
            m_Native = new RendererNativeInterface();
            m_APIManager.RegisterNativeAPI("Renderer",m_Native);
        
            m_Shim = new RendererShim(); 
            m_Shim.Init(this);

            m_Page = mainPage;

        }

        /// <summary>
        /// Physical pixels, which MainPage computes as layout size times scale; this reads 0 until
        /// m_Page is set, after the shim's Init.
        /// </summary>
        public int GetWidth()
        {
            if (m_Page != null)
                return m_Page.m_ScreenSize.m_Width;
            else
                return 0;
        }

        public int GetHeight()
        {
            if (m_Page != null)
                return m_Page.m_ScreenSize.m_Height;
            else
                return 0;
        }

        public void SetSupportedOrientation(int orientationLock) 
        {
            // Ints outside 1 to 4 reach the default case in MainPage and allow free orientation.
            m_Page.SetOrientationLock((s3eSurfaceOrientationLockEnum)orientationLock);      
        }

        public Win8PageOrientation GetOrientation() { return (Win8PageOrientation)m_Page.Orientation;}
       
    }

}
