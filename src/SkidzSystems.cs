/*
 * Gives the Skidz server system the number 31, with MAX_SYSTEMS one above it at 32.
 */
#pragma warning disable 0429


using UnityEngine;

using SkidzRequests;
using SkidzServerObjects;
using Core.Utils;
using Kanga;
using Kanga.Utils;
using KangaObjects;

public class SkidzSystems {

	public enum Systems {
		SKIDZ_SERVER = 31,
		MAX_SYSTEMS = SKIDZ_SERVER + 1
	}

}
