/*
 * Import window showing TBImportView.html with its own view model. ShowWindow initializes the
 * window on first use, then hands the message's test definition and ImportFromPPT flag to the view
 * model before showing everything.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Services;
using garviNo.TestBuilder.ViewModels;

public class ImportWindow : BaseWindow
{
    public ImportWindow()
    {
        Title = "ImportWindow";

        View = "TBImportView.html";
        ViewModel = new TBImportViewModel();

        WebView.SetSizeRequest(800, 600);
        Add(WebView);
    }

    public override void ShowWindow(IMessage msg)
    {
        InitWindow();
        ((TBImportViewModel)ViewModel).updateViewModel(((EventWindowsImportMessage)msg).TestDefinition, ((EventWindowsImportMessage)msg).ImportFromPPT);
        ShowAll();
    }

    protected virtual void Build()
    {
        Stetic.Gui.Initialize(this);
        Name = "ImportWindow";
        Title = Mono.Unix.Catalog.GetString("ImportWindow");
        WindowPosition = Gtk.WindowPosition.CenterOnParent;
        if (Child != null)
        {
            Child.ShowAll();
        }
        DefaultWidth = 400;
        DefaultHeight = 300;
        Show();
    }
}
