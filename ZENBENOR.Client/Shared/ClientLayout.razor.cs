/*
 * A layout for signed-in pages that draws the routed page body beneath several overlays: a white
 * fade backdrop, a full loading dialog, a spinner, a two-second "saved" checkmark and a message
 * box. In OnInitialized it subscribes to the injected ZENBENOR service's OnChange event so that
 * changes there re-render the layout, then hands itself to that service through SetBase; Dispose
 * removes the subscription. Init runs once: it fetches the auth token, initializes the API client,
 * then the ZENBENOR service. The ILayout members that drive these overlays only set flags and
 * re-render, while the action bar, side panel and yes/no members do nothing.
 */
#region

using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using ZENBENOR.Client.API;
using ZENBENOR.Client.Controls;
using ZENBENOR.Client.Controls.ActionBar;
using ZENBENOR.Client.Controls.Selrora;
using ZENBENOR.Client.Functions;
using ZENBENOR.Shared;

#endregion

namespace ZENBENOR.Client.Shared;

[Authorize]
public class ClientLayout : LayoutComponentBase, ILayout
{
  #region Properties -------------------------------------------------------------------------
  /// <summary>
  /// The service that receives this layout through SetBase and raises OnChange; Init passes it the
  /// navigation, API and JS runtime.
  /// </summary>
  [Inject] private ZENBENOR.Client.Functions.ZENBENOR    ZENBENOR    { get; set; }
  [Inject] private HttpClient                  Client { get; set; }
  [Inject] private NavigationManager           Nav    { get; set; }
  [Inject] private AuthStateProvider           Auth   { get; set; }
  [Inject] private ZENBENOR.Client.API.API          API    { get; set; }
  [Inject] private IJSRuntime                  JS     { get; set; }

  /// <summary>
  /// Set only after all three Init steps succeed, so an Init that throws leaves it false and a
  /// later call tries again.
  /// </summary>
  private              bool _initialized;
  private              bool _showFade;
  private              bool _isLoading;
  /// <summary>
  /// The setter re-renders only when the value actually changes, so setting the same value twice
  /// costs no extra render.
  /// </summary>
  private              bool ShowFade
  {
    get => _showFade;
    set
    {
      if (_showFade == value) return;

      _showFade = value;

      StateHasChanged();
    }
  }
  private              bool IsLoading
  {
    get => _isLoading;
    set
    {
      if (_isLoading == value) return;

      _isLoading = value;
      
      StateHasChanged();
    }
  }
  /// <summary>
  /// Plain auto-properties that do not re-render on their own, which is why every method that sets
  /// them calls StateHasChanged itself.
  /// </summary>
  private bool ShowLoadingSpinner { get; set; }
  private bool ShowSaved          { get; set; }
  private bool DisplayMessageBox  { get; set; }
  private string MessageBoxText { get; set; }
  #endregion
  #region Overrides ----------------------------------------------------------------------------
  protected override void OnInitialized()
  {
    ZENBENOR.OnChange += StateHasChanged;
    ZENBENOR.SetBase(this);
    base.OnInitialized();
  }
  public void Dispose()
  {
    ZENBENOR.OnChange -= StateHasChanged;
  }
  #endregion

  #region Methods ------------------------------------------------------------------------------
  /// <summary>
  /// Returns at once after the first success; while it runs, IsLoading shows the full loading
  /// dialog.
  /// </summary>
  public async Task Init()
  {
    if (_initialized) return;

    IsLoading = true;
    try
    {
      // Awaited first, so a token failure stops the sequence before the API or the ZENBENOR
      // service is set up.
      await Auth.GetTokenAsync();

      await API.Init( Client, Nav, Auth );

      ZENBENOR.Init( Nav, API, JS );
      _initialized = true;
    }
    catch ( Exception ex )
    {
      ex.Log();
      // The error is logged, then rethrown wrapped with the original as its inner exception, so
      // callers still see the failure.
      throw new Exception( "Failed to load", ex );
    }
    finally
    {
      // Renders with the final state, then clears IsLoading, which renders again only if IsLoading
      // is still true at this point.
      StateHasChanged();
      IsLoading = false;
    }
  }

  /// <summary>
  /// Spinner and backdrop are switched together; closing clears the backdrop even if DisplaySaved
  /// set it.
  /// </summary>
  public void DisplayLoadingSpinner()
  {
    ShowLoadingSpinner = true;
    ShowFade           = true;
    StateHasChanged();
  }
  public void CloseLoadingSpinner()
  {
    ShowLoadingSpinner = false;
    ShowFade           = false;
    StateHasChanged();
  }

  public void ShowMessageBox( string message )
  {
    // Messages that are blank after trimming are ignored, but the untrimmed message is the one
    // stored and shown.
    if ( string.IsNullOrEmpty( message.NullTrim() ) ) return;

    MessageBoxText = message;
    DisplayMessageBox = true;
    StateHasChanged();
  }

  /// <summary>
  /// The message type is ignored, so every kind of message looks the same.
  /// </summary>
  public void ShowMessageBox( string message, ILayout.MessageBoxType type ) => ShowMessageBox( message );
  public void ShowErrorMessage( string message ) => ShowMessageBox( message );
  public void ShowErrorMessage() => ShowErrorMessage( "Oops, something went wrong!" );
  public void SetIsLoading( bool loading ) => IsLoading = loading;
  /// <summary>
  /// False does nothing; it does not close a message box that is already open.
  /// </summary>
  public void SetIsError( bool error )
  {
    if ( error ) ShowErrorMessage();
  }
  public void SetAccessDenied( bool denied )
  {
    if ( denied ) ShowMessageBox( "You do not have access to this area" );
  }

  /// <summary>
  /// Shows the checkmark for 2000 ms. ShowFade is shared with the spinner, so when the delay ends
  /// the backdrop is cleared whatever the spinner's state.
  /// </summary>
  public async Task DisplaySaved()
  {
    ShowSaved = true;
    ShowFade  = true;
    StateHasChanged();
    await Task.Delay( 2000 );
    ShowSaved = false;
    ShowFade  = false;
    StateHasChanged();
  }

  // The customer pages have no action bar, side panel or yes/no questions: a question gets no
  // answer (null).
  public ActionBar ActionBar => null;
  public Selrora   Selrora   => null;
  public Task<bool?> ShowYesNoModal( string questionText ) => Task.FromResult<bool?>( null );
  public Task<bool?> ShowYesNoModal( string questionText, string header ) => Task.FromResult<bool?>( null );
  public void YesNoModalPicked( bool answer ) { }
  public void ToggleActionBar( bool show ) { }
  public void ToggleActionBar( bool show, bool showTaskManager ) { }
  public void SetActionBarBookingID( int id ) { }
  #endregion

  #region Rendering ----------------------------------------------------------------------------
  /// <summary>
  /// Added as a valueless attribute on every element built here; the literal markup strings carry
  /// the same attribute, so both kinds of element match the same scoped styles.
  /// </summary>
  private const string Scope = "b-vqdvutbjn0";

  private const string LoadingDialogMarkup =
    "<div class=\"modal-dialog modal-dialog-centered text-center\" role=\"document\" b-vqdvutbjn0>" +
    "<div class=\"card-body align-self-center\" style=\"text-align: -webkit-center;\" b-vqdvutbjn0>" +
    "<div class=\"zenbenorLoading\" b-vqdvutbjn0><img src=\"/images/zenbenor.png\" style=\"width: 225px;\" b-vqdvutbjn0></div>" +
    "</div></div>";

  private const string HeaderTitle = "Wayfare Transit Portal";

  /// <summary>
  /// Renders in this order: page wrapper, backdrop, loading dialog, spinner, checkmark, modal
  /// component, message box, then the body. Each position keeps a fixed sequence number even when
  /// its block is skipped, so Blazor can diff renders reliably.
  /// </summary>
  protected override void BuildRenderTree( RenderTreeBuilder builder )
  {
    builder.OpenElement( 0, "div" );
    builder.AddAttribute( 1, "class", "page" );
    builder.AddAttribute( 2, Scope );

    if ( ShowFade )
      builder.AddMarkupContent( 3, "<div class=\"modal-backdrop Show\" style=\"background-color: #ffffff !important; opacity: 0.9 !important;\" b-vqdvutbjn0></div>" );

    if ( IsLoading )
      builder.AddMarkupContent( 4, "<div class=\"modal show\" tabindex=\"-1\" role=\"dialog\" style=\"display: block; z-index: 1000000000000;\" b-vqdvutbjn0>" + LoadingDialogMarkup + "</div>" );

    // Loading spinner
    builder.OpenElement( 5, "div" );
    // Unlike the other overlays, the spinner element is always present; only its class and display
    // style follow ShowLoadingSpinner.
    builder.AddAttribute( 6, "class", "modal fade " + ( ShowLoadingSpinner ? "show" : "" ) );
    builder.AddAttribute( 7, "tabindex", "-1" );
    builder.AddAttribute( 8, "role", "dialog" );
    builder.AddAttribute( 9, "style", "display: " + ( ShowLoadingSpinner ? "block" : "none" ) + "; z-index: 1000000000000;" );
    builder.AddAttribute( 10, Scope );
    builder.AddMarkupContent( 11, LoadingDialogMarkup );
    builder.CloseElement();

    if ( ShowSaved )
      builder.AddMarkupContent( 12, "<div class=\"modal show\" tabindex=\"-1\" role=\"dialog\" style=\"display: block; z-index: 1000000000000;\" b-vqdvutbjn0><div class=\"modal-dialog modal-dialog-centered text-center\" role=\"document\" b-vqdvutbjn0>" +
        "<svg class=\"checkmark\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 52 52\" b-vqdvutbjn0><circle class=\"checkmark__circle\" cx=\"26\" cy=\"26\" r=\"25\" fill=\"none\" b-vqdvutbjn0></circle>" +
        "<path class=\"checkmark__check\" fill=\"none\" d=\"M14.1 27.2l7.1 7.2 16.7-16.8\" b-vqdvutbjn0></path></svg></div></div>" );

    // Opened and closed through the same DisplayMessageBox flag as the hand-built message box
    // below, with empty content and the portal title as its header.
    builder.OpenComponent<ZENBENORModal>( 13 );
    builder.AddAttribute( 14, "HeaderText", HeaderTitle );
    builder.AddAttribute( 15, "AlwaysDisplayOnTop", true );
    builder.AddAttribute( 16, "ModalContentCSS", "zenbenorModal" );
    builder.AddAttribute( 17, "ShowModal", DisplayMessageBox );
    // Writing the value back means that closing the modal from inside the component also clears
    // DisplayMessageBox for the box below.
    builder.AddAttribute( 18, "ShowModalChanged", EventCallback.Factory.Create<bool>( this, value => DisplayMessageBox = value ) );
    builder.AddAttribute( 19, "ModalContent", (RenderFragment)( _ => { } ) );
    builder.CloseComponent();

    // Message box
    builder.OpenElement( 21, "div" );
    builder.AddAttribute( 22, "class", "modal fade " + ( DisplayMessageBox ? "show" : "" ) );
    builder.AddAttribute( 23, "tabindex", "-1" );
    builder.AddAttribute( 24, "role", "dialog" );
    builder.AddAttribute( 25, "style", "display: " + ( DisplayMessageBox ? "block" : "none" ) + "; z-index: 1000000000000;" );
    builder.AddAttribute( 26, Scope );

    builder.OpenElement( 27, "div" );
    // The fade class follows the same flag, but because display becomes none on close, the
    // fade-out is hidden at once.
    builder.AddAttribute( 28, "class", "modal-dialog modal-dialog-centered text-center modal-dialog-scrollable " + ( DisplayMessageBox ? "animationFadeIn" : "animationFadeOut" ) );
    builder.AddAttribute( 29, "role", "document" );
    builder.AddAttribute( 30, "style", "max-width: fit-content; position: inherit; display: grid; transform: translate(calc(-50% + 0.5px), calc(-50% + 0.5px)); left: 50%; top: 50%;" );
    builder.AddAttribute( 31, Scope );

    builder.OpenElement( 32, "div" );
    builder.AddAttribute( 33, "class", "modal-content zenbenorModal" );
    builder.AddAttribute( 34, "style", "width: max-content; max-width: 90vw; max-height: 90vh;" );
    builder.AddAttribute( 35, Scope );

    builder.OpenElement( 36, "div" );
    builder.AddAttribute( 37, "class", "modal-header" );
    builder.AddAttribute( 38, Scope );
    builder.AddMarkupContent( 39, "<h5 class=\"modal-title\" b-vqdvutbjn0>" + HeaderTitle + "</h5>" );
    builder.OpenElement( 40, "button" );
    builder.AddAttribute( 41, "type", "button" );
    builder.AddAttribute( 42, "class", "close" );
    builder.AddAttribute( 43, "role", "button" );
    // Clearing the flag inside an EventCallback makes Blazor re-render, which hides both message
    // boxes.
    builder.AddAttribute( 44, "onclick", EventCallback.Factory.Create<MouseEventArgs>( this, () => DisplayMessageBox = false ) );
    builder.AddAttribute( 45, Scope );
    builder.AddMarkupContent( 46, "<span aria-hidden=\"true\" b-vqdvutbjn0>&times;</span>" );
    builder.CloseElement();
    builder.CloseElement();

    builder.OpenElement( 48, "div" );
    builder.AddAttribute( 49, "class", "modal-body" );
    builder.AddAttribute( 50, "style", "padding: 20px;" );
    builder.AddAttribute( 51, Scope );
    // Cast to MarkupString, so the message text is inserted as HTML rather than encoded.
    builder.AddContent( 52, (MarkupString)MessageBoxText );
    builder.CloseElement();

    builder.CloseElement();
    builder.CloseElement();
    builder.CloseElement();

    // Page content
    builder.OpenElement( 54, "main" );
    builder.AddAttribute( 55, Scope );
    builder.OpenElement( 56, "article" );
    builder.AddAttribute( 57, Scope );
    // The routed page is rendered last, inside main and article, with the overlays placed before
    // it.
    builder.AddContent( 58, Body );
    builder.CloseElement();
    builder.CloseElement();

    builder.CloseElement();
  }
  #endregion
}
