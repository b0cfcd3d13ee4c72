/*
 * Shares a URL with a message, or a JPEG-encoded image, through a static Android Java class. Each
 * call also passes the name of a new native delegate that logs the result and hands it on to an
 * optional static callback. NativeShare encodes textures before calling the Android side.
 */
using System.Collections;
using UnityEngine;
namespace Core.Utils
{
	public class AndroidNativeShare {

		/// <summary>
		/// When set, this receives each result hashtable; while null, results are only logged.
		/// </summary>
		static System.Action<Hashtable> s_onShareResult;
		static AndroidJavaClass s_share;

		static void CreateNativeClass()
		{
			// Created on first use and reused by every later call.
			if (s_share == null) s_share = new AndroidJavaClass("platform.share.NativeShare");
		}

		public static void PostUrl(string url, string message)
		{
			string delegateName = CommonInit();
			s_share.CallStatic("postUrl", url, message, delegateName);
		}

		public static void PostImage(string url, byte [] encJpgImage)
		{
			string delegateName = CommonInit();
			s_share.CallStatic("postImage", url, encJpgImage, delegateName);
		}

		static string CommonInit()
		{
			CreateNativeClass();
			// Only the delegate's name crosses to Java, which uses it to route the result back.
			string delegateName = NativeDelegate.CreateNativeDelegate((args) =>
			{
				Debug.Log("[NativeShare] " + args["method"] + ": " + args["result"]);
				if (s_onShareResult != null) s_onShareResult(args);
			}).name;
			return delegateName;
		}
	}

	public class NativeShare
	{
		public static void PostUrl(string url, string message)
		{
			AndroidNativeShare.PostUrl (url, message);		
		}
        
		public static void PostImage(string url, Texture2D image)
		{
            byte[] encJpgImage = image.EncodeToJPG();
			AndroidNativeShare.PostImage (url, encJpgImage);		
		}
	}
}
