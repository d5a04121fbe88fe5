/*
 * Shows an appointment's organizer and participants and lets the user add people, either through a
 * search box with suggestions or by picking a contact's e-mail address. The constructors inflate
 * the layout. BindToScreen then attaches an AppointmentPeopleVM, fills the labels and the list,
 * and subscribes to PropertyChanged. Typed text goes to OnSearchTextChangedCommand. When the view
 * model publishes Suggestions, they are wrapped in a SuggestionsCursor, and a tapped suggestion is
 * mapped back to its ContactControlVM by row index. The contact picker is started through
 * ParentFragment, and a picked address returns through AddPickedEMail.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.CursorAdapter.Widget;
using AndroidX.Fragment.App;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using Controls;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.ViewModels.Views.AppointmentView;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using SimpleCursorAdapter = AndroidX.CursorAdapter.Widget.SimpleCursorAdapter;

namespace XCalendarApp.Native.Droid.Views.AppointmentView
{
    using SearchView = AndroidX.AppCompat.Widget.SearchView;
    public class AppointmentTabPeopleView : LinearLayout
    {
        /// <summary>
        /// Request code sent with the contact-picker intent, so the parent fragment can tell this
        /// result apart from others it receives.
        /// </summary>
        public const int PickContactEMailRequestCode = 47632;

        AppointmentPeopleVM ViewModel;

        TextView lblMessage;

        SearchView searchAddPeople;
        ImageButton btnContactPicker;
        ItemsControl participantsListView;

        GroupLabel lblOrganizer;
        GroupLabel lblParticipants;

        /// <summary>
        /// The host must set this before the contact picker button does anything; while it is null,
        /// a click returns without starting the picker.
        /// </summary>
        public DialogFragment ParentFragment;

        /// <summary>
        /// Binds one contact row: title and subtitle, the delete button, and an RSVP icon on a
        /// colored circle. It is static so the organizer block of this view and each participant
        /// list row share the same binding code.
        /// </summary>
        public static void BindContactItemView(AppointmentPeopleVM.ContactControlVM i, View v)
        {
            void BindText(AppointmentPeopleVM.ContactControlVM item, View convertView)
            {
                var txtTitle = convertView.FindViewById<TextView>(Resource.Id.txtTitle);
                txtTitle.Text = item.Title;

                var txtSubtitle = convertView.FindViewById<TextView>(Resource.Id.txtSubtitle);
                txtSubtitle.Visibility = (!string.IsNullOrEmpty(item.SubTitle)).ToVisibility();
                txtSubtitle.Text = item.SubTitle;
            }

            void BindDeleteButton(AppointmentPeopleVM.ContactControlVM item, View convertView)
            {
                var btnDelete = convertView.FindViewById<ImageButton>(Resource.Id.btnDelete);
                btnDelete.Visibility = item.DeleteButtonVisibility.ToVisibility();

                // A click handler is attached only when the delete button is shown, and it calls
                // OnDeleteCommand on the item bound at that moment.
                if (item.DeleteButtonVisibility)
                {
                    btnDelete.Click += (s, e) =>
                    {
                        try
                        {
                            item.OnDeleteCommand();
                        }
                        catch (Exception ex)
                        {
                            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                        }
                    };
                }
            }

            void BindIcon(AppointmentPeopleVM.ContactControlVM item, View convertView)
            {
                var imgItem = convertView.FindViewById<ImageView>(Resource.Id.imgIcon);
                var circle = GetCircle(item);
                imgItem.SetBackgroundDrawableExt(circle);

                // For responses other than Accept, Decline or Tentative no image resource is set;
                // only the circle background changes.
                int? icon = GetIconResource(item);
                if (icon != null)
                    imgItem.SetImageResource(icon.Value);
            }

            int? GetIconResource(AppointmentPeopleVM.ContactControlVM item)
            {
                int? result = null;

                switch (item.Response)
                {
                    case RsvpType.Accept:
                        result = Resource.Drawable.ic_baseline_check_24px;
                        break;

                    case RsvpType.Decline:
                        result = Resource.Drawable.ic_baseline_close_24px;
                        break;

                    case RsvpType.Tentative:
                        result = Resource.Drawable.ic_tentative_24px;
                        break;
                }

                return result;
            }

            // Builds a 36 dip oval whose color reflects the response. Accept and Decline use the
            // view model's accepted and declined colors, and every other response, Tentative
            // included, keeps the tertiary text color.
            ShapeDrawable GetCircle(AppointmentPeopleVM.ContactControlVM item)
            {
                var drawable = new ShapeDrawable(new OvalShape());
                drawable.SetIntrinsicWidth(PixelHelper.DipToPixels(36));
                drawable.SetIntrinsicHeight(PixelHelper.DipToPixels(36));

                var color = ColorHelper.GetTertiaryTextColor();
                switch (item.Response)
                {
                    case RsvpType.Accept:
                        color = AppointmentPeopleVM.ColorAccepted.ToPlatformColor();
                        break;

                    case RsvpType.Decline:
                        color = AppointmentPeopleVM.ColorDeclined.ToPlatformColor();
                        break;
                }

                drawable.Paint.Color = color;
                return drawable;
            }

            BindText(i, v);
            BindDeleteButton(i, v);
            BindIcon(i, v);
        }

        public AppointmentTabPeopleView(Context context) : base(context) { Initialize(); }

        /// <summary>
        /// The runtime uses this constructor when it wraps an existing Java instance. Initialize is
        /// not called here, so the child-view fields stay null for objects created this way.
        /// </summary>
        public AppointmentTabPeopleView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public AppointmentTabPeopleView(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }
        public AppointmentTabPeopleView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

        void Initialize()
        {
            try
            {
                // Inflating with this as the root adds the layout as children of this
                // LinearLayout, which is why the FindViewById calls below can find its views.
                var v = Inflate(Context, Resource.Layout.viewAppointmentPeople, this);
                lblMessage = FindViewById<TextView>(Resource.Id.lblMessage);

                searchAddPeople = FindViewById<SearchView>(Resource.Id.searchAddPeople);
                btnContactPicker = FindViewById<ImageButton>(Resource.Id.btnContactPicker);
                participantsListView = FindViewById<ItemsControl>(Resource.Id.participantsListView);

                lblOrganizer = FindViewById<GroupLabel>(Resource.Id.lblOrganizer);
                lblParticipants = FindViewById<GroupLabel>(Resource.Id.lblParticipants);

                // search_src_text is the SearchView's internal text field. A Threshold of 1 lets
                // suggestions drop down after one typed character instead of the
                // AutoCompleteTextView default of 2.
                var txtSearch = searchAddPeople.FindViewById<AutoCompleteTextView>(Resource.Id.search_src_text);
                txtSearch.Threshold = 1;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Call this after construction and before any handler below can fire, since every handler
        /// reads ViewModel. Each call subscribes the handlers again.
        /// </summary>
        public void BindToScreen(AppointmentPeopleVM viewModel)
        {
            ViewModel = viewModel;

            lblMessage.Visibility = ViewModel.MessageTextBlockVisibility.ToVisibility();
            lblMessage.Text = ViewModel.MessageText;

            searchAddPeople.Visibility = ViewModel.AddControlVisibility.ToVisibility();
            btnContactPicker.Visibility = ViewModel.AddControlVisibility.ToVisibility();

            lblOrganizer.Visibility = ViewModel.OrganizerVisibility.ToVisibility();
            // The organizer is bound onto this view itself, so its row controls are found by ID
            // within the inflated layout rather than in a list item.
            if (ViewModel.OrganizerVisibility)
                BindContactItemView(ViewModel.Organizer, this);

            lblParticipants.Visibility = ViewModel.ParticipantsLabelVisibility.ToVisibility();

            // Participants and Organizer have no case in ViewModel_PropertyChanged, so this
            // adapter stays bound to the collection that is present at this call.
            participantsListView.Adapter = new ParticipantsListAdapter(MainActivity.Instance, ViewModel.Participants);

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            // The adapter starts with a null cursor. Its from-columns must match the names
            // SuggestionsCursor declares, and they map onto the two text lines of the built-in
            // two-line list item.
            var adapter = new SimpleCursorAdapter(Context, Android.Resource.Layout.SimpleListItem2,
                null, new string[] { "suggest_text_1", "suggest_text_2" },
                new int[] { Android.Resource.Id.Text1, Android.Resource.Id.Text2 }, 0);

            searchAddPeople.SuggestionsAdapter = adapter;

            searchAddPeople.QueryTextChange += SearchAddPeople_QueryTextChange;
            searchAddPeople.SuggestionClick += SearchAddPeople_SuggestionClick;

            btnContactPicker.Click += BtnContactPicker_Click;
        }

        void BtnContactPicker_Click(object sender, EventArgs e)
        {
            try
            {
                if (ParentFragment == null)
                    return;

                var contactPickerIntent = new Intent(Intent.ActionPick, ContactsContract.Contacts.ContentUri);
                contactPickerIntent.SetType(ContactsContract.CommonDataKinds.Email.ContentType);

                ParentFragment.StartActivityForResult(contactPickerIntent, PickContactEMailRequestCode);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ViewModel.MessageTextBlockVisibility):
                    lblMessage.Visibility = ViewModel.MessageTextBlockVisibility.ToVisibility();
                    break;

                case nameof(ViewModel.MessageText):
                    lblMessage.Text = ViewModel.MessageText;
                    break;

                case nameof(ViewModel.AddControlVisibility):
                    searchAddPeople.Visibility = ViewModel.AddControlVisibility.ToVisibility();
                    btnContactPicker.Visibility = ViewModel.AddControlVisibility.ToVisibility();
                    break;

                case nameof(ViewModel.Suggestions):
                    UpdateSuggestions();
                    break;

                case nameof(ViewModel.ParticipantsLabelVisibility):
                    lblParticipants.Visibility = ViewModel.ParticipantsLabelVisibility.ToVisibility();
                    break;
            }
        }

        /// <summary>
        /// ChangeCursor closes the previous cursor, so each new suggestion list replaces the last
        /// one without leaving the old cursor open.
        /// </summary>
        void UpdateSuggestions()
        {
            var c = new SuggestionsCursor(ViewModel.Suggestions);
            searchAddPeople.SuggestionsAdapter.ChangeCursor(c);
        }

        /// <summary>
        /// Errors in this handler go to HandleUnexpectedError rather than the
        /// HandleUnexpectedErrorFatal used by the other handlers in this file.
        /// </summary>
        void SearchAddPeople_QueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            try
            {
                ViewModel.OnSearchTextChangedCommand(e.NewText);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }

        void SearchAddPeople_SuggestionClick(object sender, SearchView.SuggestionClickEventArgs e)
        {
            try
            {
                // The clicked position is a cursor row, and row i was built from suggestions[i],
                // so the same index gives back the contact. An out-of-range index yields null, and
                // nothing is chosen.
                var position = e.Position;
                var suggestion = searchAddPeople.SuggestionsAdapter.Cursor as SuggestionsCursor;

                if (suggestion != null)
                {
                    var item = suggestion.GetSuggestion(position);
                    if (item != null)
                        ViewModel.OnSuggestionChosenCommand(item);
                }

                // Marking the event handled stops SearchView from running its own suggestion
                // action. The query is then cleared without being submitted, which also raises
                // QueryTextChange with an empty string.
                e.Handled = true;
                searchAddPeople.SetQuery("", false);

            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }

        public void AddPickedEMail(string displayName, string email)
        {
            ViewModel.AddPickedEMail(displayName, email);
        }

        /// <summary>
        /// Exposes a suggestion list as cursor rows of _id, suggest_text_1 and suggest_text_2, and
        /// keeps the list so a clicked row can be mapped back. For two contacts the rows are (0,
        /// first title, first subtitle) and (1, second title, second subtitle).
        /// </summary>
        public class SuggestionsCursor : MatrixCursor
        {
            List<AppointmentPeopleVM.ContactControlVM> suggestions;

            public SuggestionsCursor(List<AppointmentPeopleVM.ContactControlVM> suggestions) : base(sAutocompleteColNames)
            {
                this.suggestions = suggestions;
                for (var i = 0; i < suggestions.Count; i++)
                {
                    var row = new Java.Lang.Object[] { i, suggestions[i].Title, suggestions[i].SubTitle };
                    AddRow(row);
                }
            }

            /// <summary>
            /// CursorAdapter requires the _id column; the other two names match the from-columns
            /// set in BindToScreen.
            /// </summary>
            static string[] sAutocompleteColNames = new string[] { "_id", "suggest_text_1", "suggest_text_2" };

            public AppointmentPeopleVM.ContactControlVM GetSuggestion(int index)
            {
                if (index >= 0 && index < suggestions.Count)
                    return suggestions[index];

                return null;
            }

        }

        /// <summary>
        /// Shows participant rows from the view model's ObservableCollection and binds each one
        /// with the same code used for the organizer row.
        /// </summary>
        public class ParticipantsListAdapter : BaseObservableCollectionAdapter<AppointmentPeopleVM.ContactControlVM>
        {
            public ParticipantsListAdapter(Activity context, System.Collections.ObjectModel.ObservableCollection<AppointmentPeopleVM.ContactControlVM> items) : base(Resource.Layout.viewAppointmentPeopleItem, context, items)
            {

            }

            protected override void GetView(AppointmentPeopleVM.ContactControlVM item, View convertView)
            {
                BindContactItemView(item, convertView);
            }
        }
    }
}
