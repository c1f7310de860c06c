/*
 * Renders a bar of icon buttons for calls, tasks, SMS, history, notes and attaching email, and
 * hosts the matching modal components after it, with the current booking ID passed down to them as
 * a cascading int. Each button opens its modal by setting a Show flag, after first calling a load
 * method on the captured child component where one exists. The modals write the flag back through
 * their Changed callbacks. A booking ID set from outside through SetBookingID starts a 30-second
 * timer that asks the API for outstanding tasks and highlights the tasks icon when there are any.
 * The child references are captured while rendering, so the Display methods rely on the bar having
 * rendered once.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Web;

namespace ZENBENOR.Client.Controls.ActionBar
{
    [Authorize]
    public class ActionBar : ComponentBase, IDisposable
    {
        /// <summary>
        /// Empty attribute written on every element rendered here, so that this component's scoped
        /// CSS selectors match them.
        /// </summary>
        private const string CssScope = "b-apmfoiij42";

        /// <summary>
        /// Filled by AddComponentReferenceCapture in BuildModals and null until the first render
        /// has completed.
        /// </summary>
        private CallLog _callLog;
        private History _history;
        private Texter _sms;
        private TaskManager _taskManager;

        [Inject]
        private Functions.ZENBENOR ZENBENOR { get; set; }
        /// <summary>
        /// Zero means no booking; SetBookingID, the timer handler and Dispose all use that value to
        /// end polling.
        /// </summary>
        private int BookingID { get; set; }
        private bool ShowCallLog { get; set; }
        /// <summary>
        /// Set when the call log reports it was minimized, which adds the glow class to the phone
        /// icon until the log is opened again.
        /// </summary>
        private bool CallLogOnMinimize { get; set; }
        private bool ShowNotes { get; set; }
        private bool ShowHistory { get; set; }
        private bool ShowSMS { get; set; }
        private bool ShowTaskManager { get; set; }
        /// <summary>
        /// Gives other code the captured task manager; it is null before the first render.
        /// </summary>
        public TaskManager TaskManager { get { return _taskManager; } }
        /// <summary>
        /// Result of the last successful outstanding-task check; while true the tasks icon gets the
        /// outstandingTask class.
        /// </summary>
        private bool OutstandingTasks { get; set; }
        private bool ShowAttachEmail { get; set; }

        [Parameter]
        public bool ShowActionBar
        {
            get { return _showActionBar; }
            set
            {
                // Skipping equal values means the parent is notified only on a real change, not
                // when a re-render passes the same value back.
                if (_showActionBar == value)
                    return;
                _showActionBar = value;
                ShowActionBarChanged.InvokeAsync(value);
            }
        }
        [Parameter]
        public EventCallback<bool> ShowActionBarChanged { get; set; }
        private bool _showActionBar;

        protected override async Task OnInitializedAsync()
        {
            // Waits for the shared base service to initialize before the first render.
            await ZENBENOR.Base.Init();
        }

        #region Check Timer
        /// <summary>
        /// Creates the timer on first use and afterwards only restarts it, so repeated calls never
        /// attach the Elapsed handler more than once.
        /// </summary>
        public void StartCheckTimer()
        {
            if( _checkTimer == null )
            {
                _checkTimer = new System.Timers.Timer();
                // 30 000 ms; since the handler stops the timer during each check and restarts it
                // afterwards, the next check comes 30 seconds after the previous one ends.
                _checkTimer.Interval = TimeSpan.FromSeconds(30).TotalMilliseconds;
                _checkTimer.Elapsed += _checkTimer_Elapsed;
            }
            _checkTimer.Start();
        }
        /// <summary>
        /// Stops polling but keeps the timer so StartCheckTimer can reuse it.
        /// </summary>
        public void StopCheckTimer()
        {
            if(_checkTimer != null)
            {
                _checkTimer.Stop();
            }
        }
        /// <summary>
        /// Created lazily by StartCheckTimer and null until then.
        /// </summary>
        private System.Timers.Timer _checkTimer;
        /// <summary>
        /// Releases the timer with the bar. With no booking set, a check still awaited does not
        /// start it again.
        /// </summary>
        public void Dispose()
        {
            BookingID = 0;
            // The timer is null when no positive booking ID was ever set, hence the
            // null-conditional call.
            _checkTimer?.Dispose();
        }
        /// <summary>
        /// Raised by System.Timers.Timer on a thread-pool thread after each interval.
        /// </summary>
        private async void _checkTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A booking cleared since the last tick ends polling without calling the API.
            if(BookingID == 0)
            {
                _checkTimer.Stop();
                return;
            }
            // Stopped before the await so a slow API call cannot overlap a second tick.
            _checkTimer.Stop();
            try
            {
                OutstandingTasks = await ZENBENOR.API.ActionBar.CheckForOutstandingTasksAsync(BookingID);
            }
            catch(Exception ex)
            {
                // A failed check is logged and OutstandingTasks keeps its previous value.
                ex.Log();
            }
            finally
            {
                // A SetBookingID(0) arriving while the call was pending leaves BookingID at zero,
                // so the timer stays stopped.
                if (BookingID > 0)
                    _checkTimer.Start();
                // Runs whether or not the call succeeded, so the tasks icon reflects the current
                // flag.
                StateHasChanged();
            }
        }
        #endregion Check Timer

        /// <summary>
        /// Any positive ID starts or resumes polling; zero or a negative ID stops it. For example,
        /// SetBookingID(42) then SetBookingID(0) leaves the timer stopped and the modals receiving
        /// 0 through the cascading value.
        /// </summary>
        public void SetBookingID(int id)
        {
            BookingID = id;
            StateHasChanged();
            if(id > 0)
                StartCheckTimer();
            else
                StopCheckTimer();
        }
        /// <summary>
        /// The load runs before the flag is set, so the modal opens with its data; it also clears
        /// the minimized glow since the log is open again.
        /// </summary>
        private async Task DisplayCallLog()
        {
            await _callLog.Load();
            ShowCallLog = true;
            CallLogOnMinimize = false;
        }
        /// <summary>
        /// Lets keyboard users open the call log with Enter or Space, matching the role=button and
        /// tabindex on the icon; the other keyboard handlers follow the same pattern.
        /// </summary>
        private async Task DisplayCallLogKeyboardInput(KeyboardEventArgs e)
        {
            if (e.Code == "Enter" || e.Code == "Space")
            {
                await DisplayCallLog();
            }
        }
        private void CallLogMinimized()
        {
            CallLogOnMinimize = true;
        }
        private void DisplayNotes()
        {
            ShowNotes = true;
        }
        private void DisplayNotesKeyboardInput(KeyboardEventArgs e)
        {
            if (e.Code == "Enter" || e.Code == "Space")
            {
                DisplayNotes();
            }
        }
        private async Task DisplayHistory()
        {
            await _history.LoadHistory();
            ShowHistory = true;
        }
        private async Task DisplayHistoryKeyboardInput(KeyboardEventArgs e)
        {
            if (e.Code == "Enter" || e.Code == "Space")
            {
                await DisplayHistory();
            }
        }
        private async Task DisplaySMS()
        {
            await _sms.LoadSMS();
            ShowSMS = true;
        }
        private async Task DisplaySMSKeyboardInput(KeyboardEventArgs e)
        {
            if (e.Code == "Enter" || e.Code == "Space")
            {
                await DisplaySMS();
            }
        }
        private async Task DisplayTaskManager()
        {
            await _taskManager.LoadTaskManager();
            ShowTaskManager = true;
        }
        private async Task DisplayTaskManagerKeyboardInput(KeyboardEventArgs e)
        {
            if (e.Code == "Enter" || e.Code == "Space")
            {
                await DisplayTaskManager();
            }
        }
        /// <summary>
        /// Lets other code open or close the task manager; the tasks are reloaded even when
        /// closing, and StateHasChanged is called here because this is not run as one of the bar's
        /// own event handlers.
        /// </summary>
        public async Task ShowTaskManagerModal(bool value)
        {
            await _taskManager.LoadTaskManager();
            ShowTaskManager = value;
            StateHasChanged();
        }
        private void DisplayAttachEmail()
        {
            ShowAttachEmail = true;
        }

        #region Layout
        /// <summary>
        /// Each element uses a fixed literal sequence number so the renderer can match elements
        /// between renders; each action button takes nine numbers starting at the value passed in.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Visibility is switched by CSS class only, so the buttons stay in the markup while
            // the bar is hidden.
            builder.AddAttribute(1, "class", "actionBarWrapper " + (ShowActionBar ? "actionBarShow" : "actionBarHide"));
            builder.AddAttribute(2, CssScope);

            // The glow class is appended only after the call log was minimized, as a reminder that
            // a call is still open.
            AddActionButton(builder, 10, "fal fa-phone " + (CallLogOnMinimize ? "callLogActiveGlow" : ""), "Make/Take Call",
                EventCallback.Factory.Create<MouseEventArgs>(this, DisplayCallLog),
                EventCallback.Factory.Create<KeyboardEventArgs>(this, DisplayCallLogKeyboardInput));
            builder.AddMarkupContent(20, "\r\n    ");

            AddActionButton(builder, 30, "fal fa-tasks " + (OutstandingTasks ? "outstandingTask" : ""), "Tasks",
                EventCallback.Factory.Create<MouseEventArgs>(this, DisplayTaskManager),
                EventCallback.Factory.Create<KeyboardEventArgs>(this, DisplayTaskManagerKeyboardInput));
            builder.AddMarkupContent(40, "\r\n    ");

            AddActionButton(builder, 50, "fal fa-sms", "Send SMS",
                EventCallback.Factory.Create<MouseEventArgs>(this, DisplaySMS),
                EventCallback.Factory.Create<KeyboardEventArgs>(this, DisplaySMSKeyboardInput));
            builder.AddMarkupContent(60, "\r\n    ");

            AddActionButton(builder, 70, "fal fa-list", "History",
                EventCallback.Factory.Create<MouseEventArgs>(this, DisplayHistory),
                EventCallback.Factory.Create<KeyboardEventArgs>(this, DisplayHistoryKeyboardInput));
            builder.AddMarkupContent(80, "\r\n    ");

            AddActionButton(builder, 90, "fal fa-pencil-alt", "Add Notes",
                EventCallback.Factory.Create<MouseEventArgs>(this, DisplayNotes),
                EventCallback.Factory.Create<KeyboardEventArgs>(this, DisplayNotesKeyboardInput));
            builder.AddMarkupContent(100, "\r\n    ");

            builder.OpenElement(110, "span");
            builder.AddAttribute(111, "class", "fal fa-inbox-in");
            builder.AddAttribute(112, "title", "Attach Email");
            builder.AddAttribute(113, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DisplayAttachEmail));
            builder.AddAttribute(114, CssScope);
            builder.CloseElement();

            // Closes the wrapper div; the modals render as siblings after it.
            builder.CloseElement();
            builder.AddMarkupContent(120, "\r\n\r\n");

            // Every modal in BuildModals receives BookingID through a CascadingParameter of type
            // int.
            builder.OpenComponent<CascadingValue<int>>(130);
            builder.AddAttribute(131, "Value", BookingID);
            builder.AddAttribute(132, "ChildContent", (RenderFragment)BuildModals);
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses sequence through sequence + 8, so callers space their sequence numbers at least
        /// nine apart, as 10, 30, 50 and so on do.
        /// </summary>
        private void AddActionButton(RenderTreeBuilder builder, int sequence, string cssClass, string label,
            EventCallback<MouseEventArgs> onClick, EventCallback<KeyboardEventArgs> onKeyUp)
        {
            builder.OpenElement(sequence, "span");
            builder.AddAttribute(sequence + 1, "class", cssClass);
            builder.AddAttribute(sequence + 2, "title", label);
            builder.AddAttribute(sequence + 3, "onclick", onClick);
            builder.AddAttribute(sequence + 4, "onkeyup", onKeyUp);
            // While the bar is hidden, -1 removes the buttons from the tab order.
            builder.AddAttribute(sequence + 5, "tabindex", ShowActionBar ? 0 : -1);
            builder.AddAttribute(sequence + 6, "aria-label", label);
            builder.AddAttribute(sequence + 7, "role", "button");
            builder.AddAttribute(sequence + 8, CssScope);
            builder.CloseElement();
        }

        /// <summary>
        /// Each modal gets its Show flag plus a Changed callback that writes the flag back, giving
        /// two-way binding; CallLog, History, Texter and TaskManager are also captured for the
        /// Display methods.
        /// </summary>
        private void BuildModals(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CallLog>(0);
            // Lets the call log tell the bar it was minimized so the phone icon glows.
            builder.AddAttribute(1, "CallLogMinimized", EventCallback.Factory.Create(this, CallLogMinimized));
            builder.AddAttribute(2, "ShowCallLog", ShowCallLog);
            builder.AddAttribute(3, "ShowCallLogChanged", EventCallback.Factory.Create<bool>(this, value => ShowCallLog = value));
            builder.AddComponentReferenceCapture(4, value => _callLog = (CallLog)value);
            builder.CloseComponent();
            builder.AddMarkupContent(5, "\r\n    ");

            builder.OpenComponent<Notes>(10);
            builder.AddAttribute(11, "ShowNotes", ShowNotes);
            builder.AddAttribute(12, "ShowNotesChanged", EventCallback.Factory.Create<bool>(this, value => ShowNotes = value));
            builder.CloseComponent();
            builder.AddMarkupContent(13, "\r\n    ");

            builder.OpenComponent<History>(20);
            builder.AddAttribute(21, "ShowHistory", ShowHistory);
            builder.AddAttribute(22, "ShowHistoryChanged", EventCallback.Factory.Create<bool>(this, value => ShowHistory = value));
            builder.AddComponentReferenceCapture(23, value => _history = (History)value);
            builder.CloseComponent();
            builder.AddMarkupContent(24, "\r\n    ");

            builder.OpenComponent<Texter>(30);
            builder.AddAttribute(31, "ShowSMS", ShowSMS);
            builder.AddAttribute(32, "ShowSMSChanged", EventCallback.Factory.Create<bool>(this, value => ShowSMS = value));
            builder.AddComponentReferenceCapture(33, value => _sms = (Texter)value);
            builder.CloseComponent();
            builder.AddMarkupContent(34, "\r\n    ");

            builder.OpenComponent<TaskManager>(40);
            builder.AddAttribute(41, "ShowTaskModal", ShowTaskManager);
            builder.AddAttribute(42, "ShowTaskModalChanged", EventCallback.Factory.Create<bool>(this, value => ShowTaskManager = value));
            builder.AddComponentReferenceCapture(43, value => _taskManager = (TaskManager)value);
            builder.CloseComponent();
            builder.AddMarkupContent(44, "\r\n    ");

            builder.OpenComponent<AttachEmail>(50);
            builder.AddAttribute(51, "ShowAttachEmail", ShowAttachEmail);
            builder.AddAttribute(52, "ShowAttachEmailChanged", EventCallback.Factory.Create<bool>(this, value => ShowAttachEmail = value));
            builder.CloseComponent();
        }
        #endregion Layout
    }
}
