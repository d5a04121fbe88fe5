/*
 * Flags naming four corners as separate bits that combine with bitwise OR. For example, TopLeft |
 * BottomRight is 0x09, and None is zero.
 */
using System;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Lang;

using BraneLin.Apps.Common.DependencyServices;

namespace XCalendarApp.Native.Droid.Views
{

	[Flags]
	public enum CornerDef
	{
		None = 0,
		TopLeft = 0x01,
		TopRight = 0x02,
		BottomLeft = 0x04,
		BottomRight = 0x08
	}

}
