// Stand-in device: the screen as text, and the views on it that a command may reach.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Stubs.Device
{
    /// <summary>
    /// The screen as text: the activity and its title, then its visible views in tree order, each
    /// with its type, id name and state and, under a view that draws itself, what it draws
    /// (layouts with no id are left out, their views kept), list rows as their adapters make them
    /// and a pager's current page only; then the open dialogs and popup menus. Commands reach the
    /// views of the top dialog, or with none the activity's.
    /// </summary>
    internal static class ScreenText
    {
        const int DrawnSize = 200;

        static readonly HashSet<Type> PlainLayouts = new HashSet<Type>
        {
            typeof(FrameLayout), typeof(LinearLayout), typeof(RelativeLayout), typeof(AbsoluteLayout), typeof(ScrollView),
            typeof(HorizontalScrollView)
        };

        internal static string Print()
        {
            var text = new StringBuilder();
            var activity = StandIn.CurrentActivity;
            if (activity == null)
            {
                var outside = StandIn.OutsideIntent;
                text.AppendLine(outside == null ? "(no screen of the app: the home screen shows)"
                    : "(another app shows " + outside.Action + Quoted(outside.Extras?.GetString(Intent.ExtraTitle)) + ")");
                var sent = outside?.Extras?.GetParcelable(Intent.ExtraIntent) as Intent ?? outside;
                if (sent?.Extras?.GetString(Intent.ExtraText) != null)
                {
                    text.AppendLine("  " + sent.Action + " subject" + Quoted(sent.Extras.GetString(Intent.ExtraSubject)) + " text" + Quoted(sent.Extras.GetString(Intent.ExtraText)));
                }
                return text.ToString();
            }
            text.AppendLine(activity.GetType().Name + Quoted(activity.Title));
            var root = activity.Window.DecorView;
            StandIn.Layout(root);
            foreach (var child in Children(root))
            {
                PrintTree(text, child, 1);
            }
            var options = StandIn.OptionsMenu(activity);
            if (options.Size() > 0)
            {
                text.AppendLine("  options menu: " + Items(options));
            }
            foreach (var dialog in StandIn.DialogsOf(activity))
            {
                PrintDialog(text, dialog);
            }
            foreach (var popup in StandIn.Popups)
            {
                text.AppendLine("popup menu: " + Items(popup.Menu));
            }
            return text.ToString();
        }

        internal static Dialog TopDialog()
        {
            var activity = StandIn.CurrentActivity;
            return activity == null ? null : StandIn.DialogsOf(activity).LastOrDefault();
        }

        /// <summary>Where commands find views: the top dialog, else the activity's window.</summary>
        internal static IList<View> Roots()
        {
            var activity = StandIn.CurrentActivity ?? throw new DeviceException("no activity of the app is shown");
            var dialog = TopDialog();
            var roots = dialog == null ? new List<View> { activity.Window.DecorView } : DialogRoots(dialog);
            foreach (var root in roots)
            {
                StandIn.Layout(root);
            }
            return roots;
        }

        internal static IList<View> DialogRoots(Dialog dialog)
        {
            var alert = AlertOf(dialog);
            return new[] { dialog.Window.DecorView, alert?.View, alert?.ListView }.Where(v => v != null).ToList();
        }

        /// <summary>
        /// Both AlertDialog classes in this stub give their controller as a public Alert property.
        /// In Android the controller is a hidden field of the dialog, so an app cannot reach its
        /// buttons or list this way.
        /// </summary>
        internal static AlertController AlertOf(Dialog dialog) => (dialog as Android.App.AlertDialog)?.Alert ?? (dialog as AndroidX.AppCompat.App.AlertDialog)?.Alert;

        /// <summary>The visible view with that id name; "name#2" is the third of that name.</summary>
        internal static View TryFind(string id)
        {
            var name = id;
            var index = 0;
            var hash = id.LastIndexOf('#');
            if (hash > 0 && int.TryParse(id.Substring(hash + 1), out var number))
            {
                name = id.Substring(0, hash);
                index = number;
            }
            return Roots().SelectMany(Visible).Where(v => v.Id != -1 && StandIn.ResourceName(v.Id) == name).Skip(index).FirstOrDefault();
        }

        internal static View Find(string id) => TryFind(id) ?? throw new DeviceException("no view " + id + " on the screen");

        /// <summary>The view and the views under it a user sees, in tree order.</summary>
        internal static IEnumerable<View> Visible(View root)
        {
            if (root.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            yield return root;
            foreach (var view in Children(root).SelectMany(Visible))
            {
                yield return view;
            }
        }

        /// <summary>The visible children; of a pager, its current page only.</summary>
        static IEnumerable<View> Children(View view)
        {
            if (view is AndroidX.ViewPager.Widget.ViewPager pager)
            {
                // CurrentPageView belongs to this stub's ViewPager. Android's ViewPager offers no
                // public property for the current page's view, and it also keeps neighbouring
                // pages among its children.
                var page = pager.CurrentPageView;
                return page == null ? Enumerable.Empty<View>() : new[] { page };
            }
            var group = view as ViewGroup;
            return Enumerable.Range(0, group?.ChildCount ?? 0).Select(i => group.GetChildAt(i)).Where(c => c.Visibility == ViewStates.Visible).ToList();
        }

        static void PrintTree(StringBuilder text, View view, int depth)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            var line = Describe(view);
            if (line != null)
            {
                text.Append(' ', depth * 2).AppendLine(line);
                depth++;
            }
            if (Draws(view))
            {
                foreach (var drawn in Drawing(view))
                {
                    text.Append(' ', depth * 2).AppendLine(drawn);
                }
            }
            if (view is AdapterView list && !(view is AbsSpinner))
            {
                // RowPositions, with a Group and a Child (below zero for a group's own row), is a
                // list of this stub's ExpandableListView. Android has no such list: it maps a flat
                // row position through GetExpandableListPosition to a packed position.
                var positions = (view as ExpandableListView)?.RowPositions;
                for (var i = 0; i < list.ChildCount; i++)
                {
                    var label = positions == null ? i.ToString() : positions[i].Child < 0 ? positions[i].Group.ToString() : positions[i].Group + "." + positions[i].Child;
                    PrintRow(text, list.GetChildAt(i), depth, "[" + label + "]");
                }
                return;
            }
            foreach (var child in Children(view))
            {
                PrintTree(text, child, depth);
            }
        }

        /// <summary>A list row: its position, with its view when it shows as one line of its own, else above its views.</summary>
        static void PrintRow(StringBuilder text, View row, int depth, string label)
        {
            var rowText = new StringBuilder();
            PrintTree(rowText, row, depth + 1);
            var lines = rowText.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            var indent = new string(' ', (depth + 1) * 2);
            text.Append(' ', depth * 2).Append(label);
            if (lines.Count(l => l.StartsWith(indent, StringComparison.Ordinal) && l[indent.Length] != ' ') == 1)
            {
                text.Append(' ').AppendLine(lines[0].TrimStart(' '));
                lines = lines.Skip(1).ToArray();
            }
            else
            {
                text.AppendLine();
            }
            foreach (var line in lines)
            {
                text.AppendLine(line);
            }
        }

        static void PrintDialog(StringBuilder text, Dialog dialog)
        {
            var alert = AlertOf(dialog);
            text.AppendLine("dialog" + Quoted(dialog.Title) + (dialog is ProgressDialog ? " progress" : string.Empty));
            if (alert?.Message != null)
            {
                text.AppendLine("  message" + Quoted(alert.Message));
            }
            foreach (var root in DialogRoots(dialog))
            {
                StandIn.Layout(root);
                foreach (var view in root == dialog.Window.DecorView ? Children(root) : new[] { root })
                {
                    PrintTree(text, view, 1);
                }
            }
            var buttons = new[] { "positive", "negative", "neutral" }.Select((which, i) => (Which: which, Button: alert?.GetButton(-1 - i)))
                .Where(b => b.Button != null && b.Button.Visibility == ViewStates.Visible)
                .Select(b => b.Which + Quoted(b.Button.Text) + (b.Button.Enabled ? string.Empty : " disabled")).ToList();
            if (buttons.Count > 0)
            {
                text.AppendLine("  buttons: " + string.Join(", ", buttons));
            }
        }

        /// <summary>A view's line, or null for a layout or a plain view with no id.</summary>
        static string Describe(View view)
        {
            var name = view.Id == -1 ? null : StandIn.ResourceName(view.Id);
            var state = new List<string>();
            var shows = true;
            switch (view)
            {
                case AndroidX.AppCompat.Widget.Toolbar toolbar:
                    state.Add(Quoted(toolbar.Title));
                    if (toolbar.NavigationIcon != null)
                    {
                        state.Add("navigation");
                    }
                    if (toolbar.Menu.Size() > 0)
                    {
                        state.Add("menu: " + Items(toolbar.Menu));
                    }
                    break;
                case Android.Webkit.WebView web:
                    state.Add("page" + Quoted(PageText(web.Data ?? web.Url ?? string.Empty)));
                    break;
                case DatePicker picker:
                    state.Add(picker.DateTime.ToString("yyyy-MM-dd"));
                    break;
                case TimePicker time:
                    state.Add(time.Hour.ToString("00") + ":" + time.Minute.ToString("00"));
                    break;
                case TabHost host:
                    state.Add("tab " + host.CurrentTabTag);
                    break;
                case Google.Android.Material.Tabs.TabLayout tabs:
                    var adapter = tabs.ViewPager?.Adapter;
                    var titles = Enumerable.Range(0, adapter?.Count ?? 0).Select(i => adapter.GetPageTitleFormatted(i)?.ToString() + (i == tabs.ViewPager.CurrentItem ? "*" : string.Empty));
                    state.Add("tabs: " + string.Join(", ", titles));
                    break;
                case AndroidX.ViewPager.Widget.ViewPager pager:
                    state.Add("page " + pager.CurrentItem + " of " + (pager.Adapter?.Count ?? 0));
                    break;
                case AbsSpinner spinner:
                    var items = Enumerable.Range(0, spinner.Adapter?.Count ?? 0).Select(i => StandIn.TextOf(spinner.Adapter.GetDropDownView(i, null, spinner)));
                    state.Add("selected " + spinner.SelectedItemPosition + ", items: " + string.Join(" | ", items));
                    break;
                case AdapterView list:
                    state.Add(list.ChildCount + " rows");
                    break;
                case ImageView image when (image.Drawable as Android.Graphics.Drawables.BitmapDrawable)?.Bitmap is Android.Graphics.Bitmap picture && IsPicture(picture):
                    state.Add("image " + picture.Width + "x" + picture.Height);
                    break;
                case TextView textView:
                    var text = IsPassword(textView) ? new string('*', textView.Text.Length) : textView.Text;
                    if (text.Length > 0)
                    {
                        state.Add(Quoted(text).TrimStart());
                    }
                    if (textView is EditText && !string.IsNullOrEmpty(textView.Hint))
                    {
                        state.Add("hint" + Quoted(textView.Hint));
                    }
                    if (textView is CompoundButton button)
                    {
                        state.Add(button.Checked ? "checked" : "unchecked");
                    }
                    shows = text.Length > 0 || textView is EditText || textView is CompoundButton;
                    break;
                default:
                    // A view that draws itself shows what it draws on the lines under it.
                    shows = Draws(view);
                    break;
            }
            if (name == null && (PlainLayouts.Contains(view.GetType()) || (!shows && (view is ViewGroup || !view.Clickable))))
            {
                return null;
            }
            if (!view.Enabled)
            {
                state.Add("disabled");
            }
            if (view.HasFocus)
            {
                state.Add("focused");
            }
            return view.GetType().Name + (name == null ? string.Empty : " " + name) + string.Concat(state.Where(s => s.Length > 0).Select(s => " " + s.TrimStart()));
        }

        static bool Draws(View view) => view.GetType().GetMethod("OnDraw", BindingFlags.Instance | BindingFlags.NonPublic).DeclaringType != typeof(View);

        /// <summary>
        /// What the view draws onto a recording canvas, one line a call, at its size; one that was
        /// given none (the stand-in lays out no sizes) is measured to a plain square first.
        /// </summary>
        static IEnumerable<string> Drawing(View view)
        {
            if (view.Width == 0 || view.Height == 0)
            {
                var spec = View.MeasureSpec.MakeMeasureSpec(DrawnSize, MeasureSpecMode.AtMost);
                view.Measure(spec, spec);
            }
            var canvas = new Android.Graphics.Canvas();
            view.Draw(canvas);
            // A Canvas made with no bitmap in Android draws nowhere and keeps no record of the
            // calls made on it. The Drawn list of this stub's Canvas is what makes the calls
            // readable here.
            return canvas.Drawn;
        }

        /// <summary>A picture the app was given, not one of its own drawables.</summary>
        static bool IsPicture(Android.Graphics.Bitmap bitmap)
        {
            lock (Context.AppResources.Values)
            {
                // AppResources is a member of this stub's Context, with no counterpart on
                // Android's Context. Here it stands for the app's loaded resources, against which
                // a bitmap is compared.
                return !Context.AppResources.Values.ContainsValue(bitmap);
            }
        }

        static bool IsPassword(TextView view)
        {
            var variation = (int)view.InputType & 0xff0;
            return variation == (int)InputTypes.TextVariationPassword || variation == (int)InputTypes.NumberVariationPassword;
        }

        static string Items(IMenu menu)
        {
            return string.Join(", ", Enumerable.Range(0, menu.Size()).Select(menu.GetItem)
                .Select(i => (StandIn.ResourceName(i.ItemId) ?? "item") + Quoted(i.TitleFormatted?.ToString()) + (i.IsEnabled ? string.Empty : " disabled")));
        }

        /// <summary>A page's text without its markup, shortened.</summary>
        static string PageText(string html)
        {
            var text = Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " ")), "\\s+", " ").Trim();
            return text.Length > 120 ? text.Substring(0, 120) + "..." : text;
        }

        static string Quoted(string text) => text == null ? string.Empty : " \"" + text.Replace("\r", string.Empty).Replace("\n", "\\n") + "\"";
    }
}
