/*
 * Content editor window showing TBContentEditorView.html with its own view model. ShowWindow
 * initializes the window on first use, passes the message's question definition to the view model,
 * then shows everything.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Services;
using garviNo.TestBuilder.ViewModels;

public class ContentEditorWindow : BaseWindow
{
    public ContentEditorWindow()
    {
        Title = "ContentEditor";

	    View = "TBContentEditorView.html";
        ViewModel = new TBContentEditorViewModel();
		WebView.SetSizeRequest(800, 600);
		Add(WebView);
    }

    public override void ShowWindow(IMessage msg)
    {
        InitWindow();
		((TBContentEditorViewModel)ViewModel).UpdateViewModel(((EventWindowsContentEditorMessage)msg).QuestionDefinition);
        ShowAll();
    }

    protected virtual void Build()
    {
        Stetic.Gui.Initialize(this);
        Name = "ContentEditorWindow";
        Title = Mono.Unix.Catalog.GetString("ContentEditorWindow");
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
