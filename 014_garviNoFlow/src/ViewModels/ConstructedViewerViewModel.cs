/*
 * Keeps a list of shape markup strings for a viewer and publishes the most recently added shape as
 * JSON through NewShape. AddShape stores the raw markup and converts a compacted copy from XML to
 * JSON. RefreshShapes empties the list and replays each stored shape through AddShape. SetShapes
 * and RemoveShapes replace or clear the list and only announce Shapes.
 */
using System.Collections.Generic;
using System.Xml;
using garviNo.FlowUtils.messages;
using Newtonsoft.Json;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow.Services;
namespace garviNo.Flow.ViewModels
{
    public class ConstructedViewerViewModel : FlowViewModel
    {
        private string _backgroundImage;
        private string _newShape;
        private string _deviceId;

        public ConstructedViewerViewModel()
        {

        }


        public string BackgroundImage
        {
            get
            {
                return _backgroundImage;

            }
            set
            {
                SetProperty(nameof(BackgroundImage), ref _backgroundImage, value);

            }
        }

        public string NewShape
        {
            get
            {
                return _newShape;

            }
            set
            {
                SetProperty(nameof(NewShape), ref _newShape, value);

            }
        }

        public string DeviceId
        {
            get
            {
                return _deviceId;

            }
            set
            {
                SetProperty("InternalId", ref _deviceId, value);

            }
        }

        private List<string> _shapes = new List<string>();

        public IEnumerable<string> Shapes
        {
            get
            {
                lock (Shapes)
                {
                    foreach (string s in _shapes)
                    {
                        yield return s;
                    }
                }
            }
        }

        public void AddShape(string shape)
        {
            // An empty string clears NewShape instead of adding anything; the notification below
            // fires in both cases.
            if (shape != string.Empty)
            {
                _shapes.Add(shape);
                // Each pair of spaces is removed before parsing: four spaces between tags vanish
                // entirely, while three leave one.
                _newShape = shape.Replace("  ", string.Empty);

                XmlDocument document = new XmlDocument();
                // With no resolver, external resources referenced by the markup are not fetched
                // while loading.
                document.XmlResolver = null;
                // Malformed markup makes LoadXml throw after the raw string is already in _shapes.
                document.LoadXml(_newShape);
                string jsonText = JsonConvert.SerializeXmlNode(document);
                _newShape = jsonText;
            }
            else
                _newShape = string.Empty;

            RaisePropertyChanged(nameof(NewShape));
        }

        public void RefreshShapes()
        {
            // The old list is set aside and the field emptied first, because AddShape appends to
            // _shapes; each replayed shape is re-added and announced through NewShape in turn.
            List<string> aux = _shapes;
            _shapes = new List<string>();
            RaisePropertyChanged(nameof(Shapes));
            foreach (string s in aux)
            {
                AddShape(s);

            }
        }

        public void RemoveShapes()
        {
            _shapes.Clear();
            RaisePropertyChanged(nameof(Shapes));
        }

        public void SetShapes(List<string> shapes)
        {
            // Stores the caller's list itself, not a copy, and leaves NewShape unchanged.
            _shapes = shapes;
            RaisePropertyChanged(nameof(Shapes));
        }

        public void setBackground(string backgroundUrl)
        {
            _backgroundImage = backgroundUrl;
            RaisePropertyChanged(nameof(BackgroundImage));
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {

        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {

        }

        public override void Close()
        {

        }
    }
}
