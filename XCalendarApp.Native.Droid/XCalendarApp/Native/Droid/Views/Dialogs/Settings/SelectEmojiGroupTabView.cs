/*
 * Shows one emoji group of a SelectEmojiDialogVM as a header text above a grid, and sends each tap
 * back to the view model as a group index and an item position. The constructors that take a
 * Context inflate the layout and hook the grid's click handler. BindToScreen then stores the view
 * model and group index, fills the header and gives the grid a new adapter over that group's emoji
 * array. The click handler reads the stored fields. Refresh redraws the grid with the same
 * adapter.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using Controls;
using PrideTia.Apps.Native.Droid.Util;
using System;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Views.Dialogs.Settings
{
  public class SelectEmojiGroupTabView : LinearLayout
  {
    public SelectEmojiGroupTabView(Context context)
      : base(context)
    {
      Initialize();
    }

    /// <summary>
    /// This JNI constructor skips Initialize, so on this path the header and grid fields stay
    /// unset.
    /// </summary>
    public SelectEmojiGroupTabView(IntPtr javaReference, JniHandleOwnership transfer)
      : base(javaReference, transfer)
    { }

    public SelectEmojiGroupTabView(Context context, IAttributeSet attrs)
      : base(context, attrs)
    {
      Initialize();
    }

    public SelectEmojiGroupTabView(Context context, IAttributeSet attrs, int defStyle)
      : base(context, attrs, defStyle)
    {
      Initialize();
    }

    private void Initialize()
    {
      try
      {
        // Passing this as the root attaches the inflated children to this view, so the
        // FindViewById calls below search them.
        Android.Views.View.Inflate(Context, Resource.Layout.SelectEmojiGroupTabView, this);
        grpEmojiHeaderText = FindViewById<TextView>(Resource.Id.grpEmojiHeaderText);
        gridView = FindViewById<GridView>(Resource.Id.gridView);
        gridView.ItemClick += GridView_ItemClick;
      }
      catch (Exception ex) { GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex); }
    }

    #region Fields

    private EmojiAdapter _emojiAdapter;
    private TextView grpEmojiHeaderText;
    private GridView gridView;
    private int _groupNr;
    private SelectEmojiDialogVM ViewModel;

    #endregion Fields

    public void BindToScreen(SelectEmojiDialogVM viewModel, int groupNr)
    {
      ViewModel = viewModel;
      _groupNr = groupNr;
      // groupNr indexes Groups directly and is also kept in _groupNr, so clicks report the same
      // group that was bound here.
      var emojiGroup = ViewModel.Groups[groupNr];
      grpEmojiHeaderText.Text = emojiGroup.Name;
      _emojiAdapter = new EmojiAdapter(Context, emojiGroup.Emojis);
      gridView.Adapter = _emojiAdapter;
    }

    private void GridView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
    {
      try
      {
        // The adapter maps each position straight to items[position], so e.Position is the index
        // into the bound group's Emojis array.
        ViewModel.OnSelectCommand(_groupNr, e.Position);
      }
      catch (Exception ex) { GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex); }
    }

    public void Refresh()
    {
      // The adapter and its array are kept, so this only shows changes made in place to that
      // array.
      gridView.InvalidateViews();
    }

    public class EmojiAdapter : BaseAdapter<string>
    {
      #region Fields

      protected string[] items;
      protected Context context;

      #endregion Fields

      #region Constructors

      public EmojiAdapter(Context context, string[] items)
      {
        this.context = context;
        this.items = items;
      }

      #endregion Constructors

      #region BaseAdapter<T>

      /// <summary>
      /// Item ids equal positions, so the ids are only stable while the array keeps its order.
      /// </summary>
      public override long GetItemId(int position)
      {
        return position;
      }

      public override string this[int position]
      {
        get { return items[position]; }
      }

      public override int Count
      {
        get { return items.Length; }
      }

      public override global::Android.Views.View GetView(int position, global::Android.Views.View convertView, ViewGroup parent)
      {
        // A recycled cell is reused when it is a TextView, and every property is set again below,
        // so it shows nothing left over from its earlier item.
        TextView view = convertView as TextView;

        if (view == null)
        {
          view = new TextView(context);
        }
        view.Text = items[position];
        view.SetTextColor(Color.Black);
        view.SetTextSize(ComplexUnitType.Px, LayoutManager.EmojiSize);
        view.SetBackgroundResource(Resource.Drawable.textview_border);
        // Every cell gets a fixed height of 36 dp, converted to pixels.
        view.SetHeight(PixelHelper.DipToPixels(36));
        view.Gravity = GravityFlags.Center;
        return view;
      }

      #endregion BaseAdapter<T>
    }
  }
}
