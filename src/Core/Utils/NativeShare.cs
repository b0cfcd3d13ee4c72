using System.Collections;
using UnityEngine;
namespace Core.Utils
{
	public class AndroidNativeShare {

		static System.Action<Hashtable> dj;

		static void CreateNativeClass()
		{
		}

		public static void PostUrl(string url, string message)
		{
		}

		public static void PostImage(string url, byte [] encJpgImage)
		{
		}

		static string CommonInit()
		{
			CreateNativeClass();
			string delegateName = NativeDelegate.CreateNativeDelegate((args) =>
			{
			}).name;
			return delegateName;
		}
	}

	/// <summary>
	/// Always routes to the Android implementation.
	/// </summary>
	public class NativeShare
	{
		public static void PostUrl(string url, string message)
		{
			AndroidNativeShare.PostUrl (url, message);		
		}
        
		public static void PostImage(string url, Texture2D image)
		{
            // The texture must be readable for EncodeToJPG, which uses its default quality.
            byte[] encJpgImage = image.EncodeToJPG();
			AndroidNativeShare.PostImage (url, encJpgImage);		
		}
	}
}
