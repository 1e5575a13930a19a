using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DalraVan.Modules.Setting.Model;
using DalraVan.Modules.Tutorial.Model;
using DalraVan.Modules.Tutorial.Views;
using HandyControl.Controls;
using HandyControl.Interactivity;
using Window = System.Windows.Window;
using ScrollViewer = System.Windows.Controls.ScrollViewer;

namespace DalraVan.Modules.Tutorial.Classes
{
    /// <summary>
    /// Runs the guided walkthrough on any page. A page opts in by registering
    /// its guides in TutorialSteps.items under the page's class name; each guide
    /// has its own steps, start conditions and "seen" flag.
    ///
    /// The spotlight and the tour card are adorners drawn over the whole window.
    /// Dialogs open in the window are closed before the tour starts, unless the
    /// tour runs in a sub-window, and the keyboard keeps working while the tour
    /// is running.
    /// </summary>
    public static class TutorialManager
    {
        public static bool isRunning => adorner != null;

        /// <summary>
        /// The short type name is the key, so two page classes with the same name in different
        /// namespaces share guides and seen flags.
        /// </summary>
        public static string keyOf(object page) => page == null ? null : page.GetType().Name;

        public static List<TutorialGuide> guidesOf(object page)
        {
            var key = keyOf(page);
            return key != null && TutorialSteps.items.ContainsKey(key) ? TutorialSteps.items[key] : null;
        }

        public static bool hasSteps(object page)
        {
            var items = guidesOf(page);
            return items != null && items.Count > 0;
        }

        private const string seenPrefix = "tutorial_seen_";
        private const string disableKey = "tutorial_disabled";

        /// <summary>
        /// For a page class "OrdersPage" and a guide key "intro" this gives
        /// "tutorial_seen_OrdersPage_intro".
        /// </summary>
        private static string seenKey(object page, TutorialGuide item) => seenPrefix + keyOf(page) + "_" + item.key;

        public static bool isSeen(object page, TutorialGuide item) => SettingLocalModel.getBool(seenKey(page, item), false);

        public static void markSeen(object page, TutorialGuide item) => SettingLocalModel.setBool(seenKey(page, item), true);

        public static bool isDisabled() => SettingLocalModel.getBool(disableKey, false);

        public static void setDisabled(bool value) => SettingLocalModel.setBool(disableKey, value);

        public static void resetAll()
        {
            // Only guides registered in TutorialSteps.items are reset. Flags stored under other
            // keys are left as they are.
            foreach (var page in TutorialSteps.items)
                foreach (var item in page.Value)
                    SettingLocalModel.setBool(seenPrefix + page.Key + "_" + item.key, false);
            setDisabled(false);
        }

        /// <summary>
        /// Called when a page is opened. Respects the master switch and does nothing
        /// once every guide on the page has been seen.
        ///
        /// Several guides: show the chooser and count them all seen.
        /// Otherwise the tour starts on its own.
        /// </summary>
        public static void autoStart(FrameworkElement page)
        {
            // An automatic start is meant to open on the page, so any dialogs left
            // open from earlier work are closed first.
            keepDialogs = false;

            if (isDisabled()) return;

            var items = guidesOf(page);
            if (items == null || items.Count == 0) return;

            var pending = items.Where(q => !isSeen(page, q)).ToList();
            if (pending.Count == 0) return;

            // With several guides, every one is marked seen at once and only the chooser is shown,
            // so a later automatic start never fires on this page, even for guides the user did
            // not pick. With a single guide, pending[0] is that guide.
            if (items.Count > 1)
            {
                // Every guide on this page is shown, so the chooser will offer them
                // all; they are all counted as seen without running any of them now.
                foreach (var item in items) markSeen(page, item);
                showPicker(page, items);
                return;
            }

            start(page, pending[0]);
        }

        /// <summary>
        /// Manual start from a page's guide button. The page is usually reachable,
        /// so any windows left open by the user are closed first.
        /// </summary>
        public static void start(FrameworkElement page)
        {
            keepDialogs = false;
            startInternal(page);
        }

        /// <summary>
        /// Start from a sub-window that is open above its owner. The owner's dialogs
        /// are kept, since the window below them is not usable at all.
        /// </summary>
        public static void startFor(FrameworkElement view)
        {
            // The flag stays as set here until the next entry point sets it, and start(page, item)
            // from the chooser runs with it.
            keepDialogs = true;
            startInternal(view);
        }

        private static void startInternal(FrameworkElement page)
        {
            var items = guidesOf(page);
            if (items == null || items.Count == 0) return;

            if (items.Count == 1)
            {
                start(page, items[0]);
                return;
            }

            showPicker(page, items);
        }

        /// <summary>
        /// A small card with the page's tours, shown while no tour is running.
        /// </summary>
        private static void showPicker(FrameworkElement page, List<TutorialGuide> guides)
        {
            // Only one of the two adorners is ever shown: a running tour is stopped and an earlier
            // chooser is removed before a new one is added.
            stop();
            closePicker();

            var window = Window.GetWindow(page);
            if (window == null) return;

            if (!keepDialogs) closeDialogs(window);

            if (!(window.Content is FrameworkElement root)) return;

            var currentLayer = AdornerLayer.GetAdornerLayer(root);
            if (currentLayer == null) return;

            var picker = new TutorialPicker(guides);
            picker.closeClick += closePicker;
            picker.selectGuide += item =>
            {
                closePicker();
                start(page, item);
            };

            pickerScope = page;
            pickerLayer = currentLayer;
            pickerAdorner = new TutorialAdorner(root, picker, 460);
            pickerLayer.Add(pickerAdorner);

            pickerAdorner.setSpotlight(null);
            // The chooser only handles Escape. Other keys still reach the page and the chooser's
            // own controls.
            window.PreviewKeyDown += onPickerKeyDown;
        }

        public static void closePicker()
        {
            if (pickerAdorner == null) return;

            // The handler is taken off the window the chooser was shown in. This is safe to call
            // when no chooser is open.
            var window = pickerScope != null ? Window.GetWindow(pickerScope) : null;
            if (window != null) window.PreviewKeyDown -= onPickerKeyDown;

            if (pickerLayer != null) pickerLayer.Remove(pickerAdorner);

            pickerAdorner = null;
            pickerLayer = null;
            pickerScope = null;
        }

        private static void onPickerKeyDown(object sender, KeyEventArgs e)
        {
            if (pickerAdorner == null) return;
            if (e.Key == Key.Escape)
            {
                closePicker();
                e.Handled = true;
            }
        }

        private static TutorialAdorner pickerAdorner;
        private static AdornerLayer pickerLayer;
        private static FrameworkElement pickerScope;

        private static TutorialAdorner adorner;
        private static AdornerLayer layer;
        private static TutorialOverlay overlay;
        private static FrameworkElement scope;
        private static TutorialGuide guide;
        private static List<TutorialStep> steps;
        private static int index;
        private static int direction = 1;

        public static void start(FrameworkElement page, TutorialGuide item)
        {
            if (page == null || item == null || item.steps == null || item.steps.Count == 0) return;

            stop();

            Window window = Window.GetWindow(page);
            if (window == null) return;

            // Before the tour starts, every dialog currently open in the window is
            // closed so nothing is left over from a previous run.
            // A sub-window keeps its owner's dialogs, since the window below them is
            // not usable at all.
            if (!keepDialogs) closeDialogs(window);

            if (!(window.Content is FrameworkElement root)) return;

            layer = AdornerLayer.GetAdornerLayer(root);
            if (layer == null) return;

            scope = page;
            guide = item;
            steps = item.steps;
            index = 0;
            direction = 1;

            overlay = new TutorialOverlay();
            overlay.prevClick += prev;
            overlay.nextClick += next;
            overlay.closeClick += stop;

            adorner = new TutorialAdorner(root, overlay, 380);
            adorner.dimClick += next;
            layer.Add(adorner);

            window.PreviewKeyDown += onKeyDown;
            window.SizeChanged += onWindowChanged;
            layer.LayoutUpdated += onLayerLayoutUpdated;

            // Marked as seen when the tour starts, so closing it early still counts as seen.
            markSeen(page, item);
            render();
        }

        /// <summary>
        /// Ends the current guide. The chooser comes back when there are other
        /// guides on the page, so the user can pick the next one.
        /// </summary>
        private static void finish()
        {
            // Captured before stop(), because stop() clears scope and the chooser needs the page.
            var page = scope;
            stop();

            if (page == null) return;

            var items = guidesOf(page);
            if (items != null && items.Count > 1) showPicker(page, items);
        }

        public static void stop()
        {
            if (adorner == null) return;

            Window window = scope != null ? Window.GetWindow(scope) : null;
            if (window != null)
            {
                window.PreviewKeyDown -= onKeyDown;
                window.SizeChanged -= onWindowChanged;
            }

            // A step re-positions the spotlight once layout has settled; stop that before removing.
            stopSettle();

            if (layer != null)
            {
                layer.LayoutUpdated -= onLayerLayoutUpdated;
                layer.Remove(adorner);
            }

            adorner = null;
            layer = null;
            overlay = null;
            scope = null;
            guide = null;
            steps = null;
            index = 0;
        }

        private static void next()
        {
            if (steps == null) return;

            direction = 1;
            // Next on the last step ends the guide and does not wrap.
            if (index >= steps.Count - 1)
            {
                finish();
                return;
            }

            index++;
            render();
        }

        private static void prev()
        {
            // Prev on the first step does nothing. It never finishes the guide.
            if (steps == null || index == 0) return;

            direction = -1;
            index--;
            render();
        }

        private static void onKeyDown(object sender, KeyEventArgs e)
        {
            // The keyboard has to keep working while the tour is running; the keys
            // used here are marked handled so the page does not act on them too.
            if (!isRunning) return;

            if (e.Key == Key.Escape)
            {
                stop();
                e.Handled = true;
                return;
            }

            // Key.Next is Page Down and Key.Prior is Page Up. Space and Enter advance as well, so
            // a focused target button does not also receive them.
            if (e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Enter || e.Key == Key.Space || e.Key == Key.Next)
            {
                next();
                e.Handled = true;
                return;
            }

            if (e.Key == Key.Left || e.Key == Key.Up || e.Key == Key.Back || e.Key == Key.Prior)
            {
                prev();
                e.Handled = true;
            }
        }

        private static void onWindowChanged(object sender, SizeChangedEventArgs e)
        {
            reposition();
        }

        private static void reposition()
        {
            // The spotlight is re-read for the current step only. Nothing changes when the tour
            // has already ended.
            if (adorner == null || steps == null || index < 0 || index >= steps.Count) return;

            var step = steps[index];
            var target = string.IsNullOrWhiteSpace(step.target) ? null : findTarget(step.target);

            adorner.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                // Checked again inside the callback, because the tour may have stopped before it
                // runs.
                if (adorner != null) adorner.setSpotlight(rectOf(target));
            }));
        }

        private static void render()
        {
            if (adorner == null || steps == null || steps.Count == 0) return;

            FrameworkElement target = null;

            // Skip steps whose target is gone on this page (for example the expander
            // is collapsed), and steps that ended up with nothing to point at.
            while (true)
            {
                // Going back past the first step turns round and searches forward from step 0, so
                // a tour whose early steps all lack a target still opens on the first step that
                // has one.
                if (index < 0)
                {
                    index = 0;
                    direction = 1;
                }
                else if (index >= steps.Count)
                {
                    // Finished.
                    finish();
                    return;
                }

                var current = steps[index];

                // Close a dialog left open by an earlier step, before the windows
                // below it are looked for.
                closeTopIfNeeded(current);

                // A step may need its window brought to the front before the target can
                // be found, for example a menu that opens its own window.
                openIfNeeded(current);

                // Put the interface into the state the step speaks about before resolving
                // the target, for example selecting a tab.
                prepare(current);

                if (string.IsNullOrWhiteSpace(current.target))
                {
                    target = null;
                    break;
                }

                target = resolve(current.target);
                if (target != null) break;

                // A step that opens its own window is shown without a spotlight instead
                // of being skipped, so its explanation is not lost.
                if (!string.IsNullOrWhiteSpace(current.openTarget)) break;

                // Skipping moves the same way the user was moving, so going back past a step with
                // no target lands on the step before it, not on the same step again.
                index += direction;
            }

            var step = steps[index];
            overlay.setStep(step, index, steps.Count);

            if (target != null)
            {
                bringIntoView(target);
                focus(target);
            }
            else
            {
                // Nothing to point at: take the keyboard so the tour still works here.
                overlay.focusSelf();
            }

            // Wait for the layout to settle before drawing the spotlight.
            var host = target;
            adorner.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                if (adorner != null) adorner.setSpotlight(rectOf(host));
            }));
            pointAtNext();

            // Some targets only take their final place after layout has settled
            // (panels opened from a binding, scrolled lists). Keep re-reading their
            // position for a moment, then stop; the spotlight lags by a tick otherwise.
            startSettle();
        }

        /// <summary>
        /// Re-reads a step's target right after the layout has settled, for a moment.
        /// Some targets only get their position after the first layout pass; the
        /// spotlight lags by a tick otherwise, which reads as the card jumping.
        /// </summary>
        private static void startSettle()
        {
            stopSettle();

            if (adorner == null || steps == null) return;

            // The count starts again for each rendered step. The timer stops on the first tick
            // that resolves the target, so the spotlight is placed once more at most.
            settleTicks = 0;
            settleTimer = new DispatcherTimer(DispatcherPriority.Loaded, adorner.Dispatcher)
            {
                Interval = TimeSpan.FromMilliseconds(150)
            };
            settleTimer.Tick += onSettleTick;
            settleTimer.Start();
        }

        private static void stopSettle()
        {
            if (settleTimer == null) return;

            settleTimer.Stop();
            settleTimer.Tick -= onSettleTick;
            settleTimer = null;
        }

        private static void onSettleTick(object sender, EventArgs e)
        {
            settleTicks++;

            if (adorner == null || steps == null || index < 0 || index >= steps.Count)
            {
                stopSettle();
                return;
            }

            var step = steps[index];
            if (settleTicks > settleLimit || string.IsNullOrWhiteSpace(step.target))
            {
                stopSettle();
                return;
            }

            var target = resolve(step.target);
            // A target that cannot be resolved yet just waits for the next tick, up to settleLimit
            // ticks.
            if (target == null) return;

            stopSettle();
            bringIntoView(target);
            focus(target);
            // Placed now and once more after the next layout pass, because bringIntoView may still
            // scroll the target.
            adorner.setSpotlight(rectOf(target));
            adorner.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() => adorner.setSpotlight(rectOf(target))));
            pointAtNext();
        }

        private static void openIfNeeded(TutorialStep step)
        {
            if (step == null || string.IsNullOrWhiteSpace(step.openTarget)) return;

            // Already open: do nothing.
            if (!string.IsNullOrWhiteSpace(step.target) && findTarget(step.target) != null) return;

            var opener = findTarget(step.openTarget);
            if (opener == null) return;

            invoke(opener);
            pumpLayout();
            bringToFront();

            // Activation may come a tick later than the call returns, which would
            // push the window above the tour again.
            if (adorner != null) adorner.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(bringToFront));
        }

        /// <summary>
        /// Triggers a control the same way a user would, so menu items and buttons
        /// run whatever they are bound to, including opening their own windows.
        /// </summary>
        private static void invoke(FrameworkElement element)
        {
            if (element is ToggleButton toggle)
            {
                // For a toggle, IsChecked is set, not toggled, so a toggle that is already open
                // stays open.
                toggle.IsChecked = true;
                return;
            }

            if (!(element is ButtonBase button)) return;

            if (button is System.Windows.Controls.Button regular)
            {
                try
                {
                    // The automation Invoke pattern behaves like a real click, including the
                    // button's Command. Any failure falls through to raising Click.
                    var peer = new System.Windows.Automation.Peers.ButtonAutomationPeer(regular);
                    if (peer.GetPattern(System.Windows.Automation.Peers.PatternInterface.Invoke) is System.Windows.Automation.Provider.IInvokeProvider invoke)
                    {
                        invoke.Invoke();
                        return;
                    }
                }
                catch
                {
                }
            }

            // Raising the routed Click event only reaches Click handlers. A Command bound to the
            // button is not run this way.
            button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
        }

        /// <summary>
        /// Puts the spotlight above any other adorner that was added afterwards (for
        /// example the picker a guide opens on its own). Only the order is changed,
        /// and nothing while a reorder is already under way.
        /// </summary>
        private static void bringToFront()
        {
            // Remove and Add on the layer raise LayoutUpdated, which calls back into this method.
            // The flag stops that call from reordering again while the first one is still under
            // way.
            if (layer == null || adorner == null || reordering) return;
            // Without this check every layout pass would remove and re-add the adorner, which
            // triggers another layout pass, so this runs forever.
            if (isTopMost()) return;

            try
            {
                reordering = true;
                layer.Remove(adorner);
                layer.Add(adorner);
            }
            catch
            {
            }
            finally
            {
                reordering = false;
            }
        }

        private static bool isTopMost()
        {
            if (layer == null || adorner == null) return true;

            try
            {
                var count = VisualTreeHelper.GetChildrenCount(layer);
                if (count == 0) return true;
                return VisualTreeHelper.GetChild(layer, count - 1) == adorner;
            }
            catch
            {
                // On any failure this reports top-most, so no reorder is attempted.
                return true;
            }
        }

        /// <summary>
        /// Fires on every layout pass of the layer, so it must stay cheap. isTopMost keeps it to a
        /// single child lookup when nothing has changed.
        /// </summary>
        private static void onLayerLayoutUpdated(object sender, EventArgs e)
        {
            if (adorner == null || reordering) return;
            bringToFront();
        }

        private static bool reordering;

        // ~2 s at 150 ms: enough for the new window to open, not enough to jump when an
        // author mistake leaves a step with nothing to spotlight.
        private const int settleLimit = 15;

        private static DispatcherTimer settleTimer;
        private static int settleTicks;

        /// <summary>
        /// True when the tour runs in a sub-window above its owner, whose dialogs
        /// are then left open.
        /// </summary>
        private static bool keepDialogs = false;

        /// <summary>
        /// Closes every dialog that is open anywhere in the window. The spotlight
        /// cannot reach anything that is covered by a dialog, so the tour always
        /// starts from a clean page.
        /// </summary>
        private static void closeDialogs(Window window)
        {
            if (window == null) return;

            var dialogs = new List<Dialog>();
            collectDialogs(window, dialogs);

            foreach (var dialog in dialogs)
            {
                closeDialog(dialog);
            }

            if (dialogs.Count > 0)
            {
                try
                {
                    window.UpdateLayout();
                    // Dispatcher.Invoke at Loaded priority on this thread returns only after the
                    // queued work above that priority has run. The closed dialogs are then gone
                    // from layout before targets are looked for.
                    Dispatcher.CurrentDispatcher.Invoke(() => { }, DispatcherPriority.Loaded);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Closes the dialog a step wants out of the way, for example the action menu
        /// that opened above everything and would otherwise cover the rest of the
        /// tour. The dialog holding the step's own target is left open.
        /// </summary>
        private static void closeTopIfNeeded(TutorialStep step)
        {
            // This only acts when the step asks for it with closeTop, and only within the page's
            // window.
            if (step == null || !step.closeTop || scope == null) return;

            var window = Window.GetWindow(scope);
            if (window == null) return;

            var dialogs = new List<Dialog>();
            collectDialogs(window, dialogs);
            if (dialogs.Count == 0) return;

            // The last one in the tree is the one that was opened last.
            var top = dialogs[dialogs.Count - 1];

            if (!string.IsNullOrWhiteSpace(step.target))
            {
                var target = findTarget(step.target);
                // The top dialog is kept when the step's target lies inside it.
                if (target != null && isInside(target, top)) return;
            }

            closeDialog(top);
            pumpLayout();
            bringToFront();
        }

        private static void closeDialog(Dialog dialog)
        {
            try
            {
                // The dialog's own close command, sent from its content.
                var content = dialog.Content as IInputElement;
                // Content is used as the command target when it is an input element, otherwise the
                // dialog itself.
                ControlCommands.Close.Execute(content, content ?? (IInputElement)dialog);
            }
            catch
            {
            }
        }

        private static bool isInside(DependencyObject element, DependencyObject container)
        {
            var steps = 0;
            // The walk is capped at 200 parents so a very deep or unexpected tree cannot loop for
            // long.
            while (element != null && steps++ < 200)
            {
                if (element == container) return true;
                element = VisualTreeHelper.GetParent(element);
            }
            return false;
        }

        private static void collectDialogs(DependencyObject parent, List<Dialog> result)
        {
            // All Dialog instances are collected in depth-first visual order, including dialogs
            // nested inside other dialogs.
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is Dialog dialog) result.Add(dialog);
                collectDialogs(child, result);
            }
        }

        private static void pumpLayout()
        {
            try
            {
                var window = scope != null ? Window.GetWindow(scope) : null;
                if (window != null) window.UpdateLayout();
                // Same flush as in closeDialogs: an opened window or a closed dialog has to show
                // up in layout before the next findTarget.
                Dispatcher.CurrentDispatcher.Invoke(() => { }, DispatcherPriority.Loaded);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Puts the page into the state a step speaks about, before the target is
        /// looked for, for example selects a tab.
        /// </summary>
        private static void prepare(TutorialStep step)
        {
            if (step == null || string.IsNullOrWhiteSpace(step.prepareTarget)) return;

            // The prepare target is looked up with the same search as step targets. A missing
            // element leaves the page as it is.
            var element = findTarget(step.prepareTarget);
            if (element == null) return;

            reveal(element);
            applyValue(element, step.prepareValue);

            try
            {
                // Layout is brought up to date so the tab or toggle that was just changed is in
                // place before the step target is resolved.
                scope.UpdateLayout();
            }
            catch
            {
                // Ignore layout errors.
            }
        }

        /// <summary>
        /// Sets a tab, a carousel or a toggle to the state a step asks for. The value
        /// can be an index ("2"), the text shown, or nothing at all for a toggle.
        /// </summary>
        private static void applyValue(FrameworkElement element, string value)
        {
            if (element is ToggleButton toggle)
            {
                // An empty or missing value checks the toggle. Only "false" or "0" unchecks it.
                toggle.IsChecked = value != "false" && value != "0";
                return;
            }

            if (!(element is Selector selector) || string.IsNullOrWhiteSpace(value)) return;

            // Any value that parses as a number is taken as an index. An index out of range
            // changes nothing, and such a value is never compared with item text.
            if (int.TryParse(value, out var number))
            {
                if (number >= 0 && number < selector.Items.Count) selector.SelectedIndex = number;
                return;
            }

            // The first matching item wins. When nothing matches, the selection stays as it was.
            foreach (var item in selector.Items)
            {
                if (!matches(item, value)) continue;
                selector.SelectedItem = item;
                return;
            }
        }

        private static bool matches(object item, string value)
        {
            if (item == null) return false;

            if (item is FrameworkElement framework)
            {
                // Elements match on Tag, then Header, then Content, each compared by ToString and
                // case-sensitive.
                if (framework.Tag != null && framework.Tag.ToString() == value) return true;
                if (item is HeaderedContentControl headered && headered.Header != null && headered.Header.ToString() == value) return true;
                if (item is ContentControl content && content.Content != null && content.Content.ToString() == value) return true;
                return false;
            }

            // GetProperty is case-sensitive here, so only data items with these lower-case
            // property names match on them.
            foreach (var name in new[] { "name", "title", "label", "key" })
            {
                var property = item.GetType().GetProperty(name);
                if (property == null) continue;

                var current = property.GetValue(item, null);
                if (current != null && current.ToString() == value) return true;
            }

            // As a last resort, data items match on their ToString text.
            return item.ToString() == value;
        }

        /// <summary>
        /// Finds the target and makes it visible before layout: a tab page is
        /// selected and a collapsed parent expanded, so an invisible element can
        /// still be pointed at.
        /// </summary>
        private static FrameworkElement resolve(string name)
        {
            var target = findTarget(name);
            if (target == null) return null;

            reveal(target);

            try
            {
                scope.UpdateLayout();
            }
            catch
            {
                // Ignore layout errors.
            }

            // An element counts as found only when it is visible and has a size after revealing,
            // so collapsed or zero-size elements lead to the step being skipped.
            return target.IsVisible && target.ActualWidth > 0 && target.ActualHeight > 0 ? target : null;
        }

        private static void reveal(DependencyObject node)
        {
            var steps = 0;
            while (node != null && steps++ < 200)
            {
                // Every tab and expander on the way up is opened, so a target nested several
                // levels deep becomes reachable.
                if (node is System.Windows.Controls.TabItem tab)
                {
                    if (!tab.IsSelected) tab.IsSelected = true;
                }

                if (node is System.Windows.Controls.Expander expander)
                {
                    if (!expander.IsExpanded) expander.IsExpanded = true;
                }

                DependencyObject parent = null;
                if (node is Visual || node is System.Windows.Media.Media3D.Visual3D)
                {
                    parent = VisualTreeHelper.GetParent(node);
                }
                // The logical parent is the fallback for elements that are not in the visual tree
                // yet, for example the content of a tab that is not selected.
                if (parent == null) parent = LogicalTreeHelper.GetParent(node);

                node = parent;
            }
        }

        /// <summary>
        /// Lets the tour card point at its next button once layout has settled,
        /// as long as the same card is still shown.
        /// </summary>
        private static void pointAtNext()
        {
            if (adorner == null || overlay == null) return;

            var card = overlay;
            var window = scope != null ? Window.GetWindow(scope) : null;

            adorner.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // A callback queued for an earlier step or tour is dropped once a different card
                // is showing.
                if (!ReferenceEquals(overlay, card)) return;
                card.pointAtNext(window);
            }));
        }

        /// <summary>
        /// Keyboard focus onto the target so the reader knows where the tour is.
        /// Takes a focusable descendant when the target itself cannot take focus.
        /// </summary>
        private static void focus(FrameworkElement target)
        {
            try
            {
                // A control is focused directly only when it can take focus and is enabled.
                // Otherwise the first such descendant in depth-first order is used.
                if (target is System.Windows.Controls.Control control && control.Focusable && control.IsEnabled)
                {
                    control.Focus();
                    return;
                }

                var inner = findFocusable(target);
                if (inner != null) inner.Focus();
            }
            catch
            {
                // Ignore focus errors.
            }
        }

        private static System.Windows.Controls.Control findFocusable(DependencyObject parent)
        {
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Descendants must also be visible, so focus never lands on a hidden part of the
                // target.
                if (child is System.Windows.Controls.Control control && control.Focusable && control.IsEnabled && control.IsVisible) return control;

                var deeper = findFocusable(child);
                if (deeper != null) return deeper;
            }

            return null;
        }

        private static void bringIntoView(FrameworkElement target)
        {
            try
            {
                target.BringIntoView();
            }
            catch
            {
                // Ignore scrolling errors.
            }
        }

        /// <summary>
        /// Finds the named element. FindName only sees one name scope, which does
        /// not always include the page XAML itself, so the page's visual tree is
        /// searched as well.
        /// </summary>
        private static FrameworkElement findTarget(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || scope == null) return null;

            // FindName is tried before the tree walk, and the search goes from the page out to the
            // window. A name found in an inner scope shadows the same name further out.
            var target = scope.FindName(name) as FrameworkElement;
            if (target == null) target = findInTree(scope, name);

            // The element the tour is drawn over may hold targets outside the page,
            // so look there too.
            if (target == null)
            {
                // The adorned element is the window's content root.
                var host = adorner != null ? adorner.AdornedElement as FrameworkElement : null;
                if (host != null && !ReferenceEquals(host, scope))
                {
                    target = host.FindName(name) as FrameworkElement;
                    if (target == null) target = findInTree(host, name);
                }
            }

            if (target == null)
            {
                var window = Window.GetWindow(scope);
                if (window != null)
                {
                    target = window.FindName(name) as FrameworkElement;
                    if (target == null) target = findInTree(window, name);
                }
            }

            return target;
        }

        private static FrameworkElement findInTree(DependencyObject parent, string name)
        {
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // The first element in depth-first order with this Name is returned, so a
                // duplicate name elsewhere in the tree is never reached.
                if (child is FrameworkElement element && element.Name == name) return element;

                var deeper = findInTree(child, name);
                if (deeper != null) return deeper;
            }

            return null;
        }

        private static Rect? rectOf(FrameworkElement target)
        {
            if (target == null || adorner == null) return null;

            var rect = rectFor(target);

            // A tab header sits above its panel, so the spotlight would otherwise only
            // cover the tab. Take in the panel that this tab shows when it is the
            // selected one.
            if (target is System.Windows.Controls.TabItem tab && tab.IsSelected)
            {
                var content = findTabContent(tab);
                var panel = rectFor(content);
                if (panel.HasValue)
                {
                    // When the header has no box of its own, the panel alone is used.
                    var merged = rect.HasValue
                        ? Rect.Union(rect.Value, panel.Value)
                        : panel.Value;
                    return clipToAncestors(target, merged);
                }
            }

            if (!rect.HasValue) return null;

            return clipToAncestors(target, rect.Value);
        }

        /// <summary>
        /// Limits a target's spotlight box to the parts that are actually drawn.
        ///
        /// Walking up the tree, every clipping ancestor cuts the box down to what
        /// is visible, and an element that is fully clipped gets no spotlight at all.
        ///
        /// Only actual clipping counts (ClipToBounds or a scroll viewer), which is
        /// what hides the rest. A container that merely stacks its children is not
        /// looked at.
        /// </summary>
        private static Rect? clipToAncestors(FrameworkElement target, Rect rect)
        {
            var node = VisualTreeHelper.GetParent(target);
            var steps = 0;
            // The walk stops at the adorner or after 60 parents. Clipping above the adorner does
            // not count.
            while (node != null && steps++ < 60)
            {
                if (node is FrameworkElement element && !ReferenceEquals(element, adorner))
                {
                    // A scroll viewer or its presenter counts as clipping even without
                    // ClipToBounds, since scrolled-out content is not drawn.
                    var clips = element.ClipToBounds || element is System.Windows.Controls.ScrollContentPresenter || element is ScrollViewer;
                    if (clips)
                    {
                        var bounds = rectFor(element);
                        if (bounds.HasValue)
                        {
                            rect = Rect.Intersect(rect, bounds.Value);
                            // Once the box is clipped away entirely, no spotlight is shown.
                            if (rect.IsEmpty || rect.Width <= 0 || rect.Height <= 0) return null;
                        }
                    }
                }

                if (ReferenceEquals(node, adorner)) break;

                node = VisualTreeHelper.GetParent(node);
            }

            return rect;
        }

        /// <summary>
        /// The ContentPresenter a tab control shows for a tab's content, preferring
        /// the template's own selected-content part over any presenter that merely
        /// shows the same content.
        /// </summary>
        private static FrameworkElement findTabContent(System.Windows.Controls.TabItem tab)
        {
            DependencyObject node = tab;
            System.Windows.Controls.TabControl tabControl = null;
            var n = 0;

            // Only 20 levels up are searched for the owning TabControl. A tab further away gets no
            // panel in its spotlight.
            while (node != null && n++ < 20)
            {
                tabControl = node as System.Windows.Controls.TabControl;
                if (tabControl != null) break;

                DependencyObject parent = null;
                if (node is Visual) parent = VisualTreeHelper.GetParent(node);
                if (parent == null) parent = LogicalTreeHelper.GetParent(node);
                node = parent;
            }

            if (tabControl == null) return null;

            if (tabControl.Template != null)
            {
                // PART_SelectedContentHost is the standard template part name for a TabControl's
                // selected content.
                var host = tabControl.Template.FindName("PART_SelectedContentHost", tabControl) as FrameworkElement;
                if (host != null) return host;
            }

            return findContentPresenter(tabControl, tab.Content);
        }

        private static FrameworkElement findContentPresenter(DependencyObject parent, object content)
        {
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Content is compared by reference, so a tab with null content never matches a
                // presenter.
                if (child is System.Windows.Controls.ContentPresenter presenter && content != null && ReferenceEquals(presenter.Content, content))
                    return presenter;

                var inner = findContentPresenter(child, content);
                if (inner != null) return inner;
            }

            return null;
        }

        private static Rect? rectFor(FrameworkElement element)
        {
            try
            {
                if (element == null || !element.IsVisible || element.ActualWidth <= 0 || element.ActualHeight <= 0) return null;

                // TransformToVisual throws when the element and the adorner share no visual
                // ancestor, for example when the element is in another window. The catch then
                // gives no box.
                var transform = element.TransformToVisual(adorner);
                var topLeft = transform.Transform(new Point(0, 0));
                var bottomRight = transform.Transform(new Point(element.ActualWidth, element.ActualHeight));
                // Built from two transformed corners, so a rotated element gets a box between
                // those two corners, not its full bounding box.
                var rect = new Rect(topLeft, bottomRight);

                if (rect.Width <= 0 || rect.Height <= 0) return null;
                return rect;
            }
            catch
            {
                return null;
            }
        }
    }
}
