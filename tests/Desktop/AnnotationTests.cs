using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using DesktopLinux;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Repositories;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;
using garviNo.Desktop.Annotation;
using garviNo.LinuxSupport;
using garviNo.Starfish.UsageReporting;
using Lightwave.Core;
using Tests.Persistence;
using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// The Desktop's annotation manager on its overlay window, registered as the Desktop's
    /// configuration registers them: a pen stroke from the pointer is drawn by the drawing thread
    /// in the pen's colour, and undo takes it away.
    /// </summary>
    [Collection("Container")]
    public class AnnotationTests
    {
        [Fact]
        public void PenStrokeAppearsInTheBitmapAndUndoRemovesIt()
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            PersistenceSetup.RegisterCommon();
            c.RegisterTypeAsSingleton(typeof(IPersistenceSessionFactory), typeof(MemoryPersistenceSessionFactory));
            c.RegisterTypeAsSingleton(typeof(IPersistenceSessionManager), typeof(DesktopSessionManager));
            c.RegisterTypeAsSingleton(typeof(IDatabaseManager), typeof(garviNo.Cornerstone.Repositories.MemoryDatabaseManager));
            PersistenceSetup.RegisterRepositories(typeof(MemoryRepository<>));
            c.RegisterTypeAsSingleton(typeof(IUsageLog), typeof(UsageLog));
            c.RegisterTypeAsSingleton(typeof(IMessageRouter), typeof(MessageRouter));
            IPlatformPathManager previousPaths = c.IsSingletonMapped<IPlatformPathManager>() ? c.ResolveConcrete<IPlatformPathManager>() : null;
            c.RegisterTypeAsSingleton(typeof(IPlatformPathManager), typeof(LinuxPathManager));
            try
            {
                DrawAndUndo();
            }
            finally
            {
                if (previousPaths != null)
                {
                    c.RegisterInstanceAsSingleton(previousPaths);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DrawAndUndo()
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            c.RegisterTypeAsSingleton(typeof(IVideoFeed), typeof(VideoFeed));
            c.RegisterTypeAsSingleton(typeof(IAnnotationManager), typeof(DesktopAnnotationManager));
            c.RegisterTypeAsSingleton(typeof(IMultiUserSession), typeof(MultiUserSession));
            c.RegisterTypeAsSingleton(typeof(IBitmapManager), typeof(BitmapManager));
            Gtk.Application.Init();

            IAnnotationManager annotations = c.ResolveConcrete<IAnnotationManager>();
            AnnotationWindow window = new AnnotationWindow(annotations);
            try
            {
                annotations.Start();
                annotations.HandleAnnotationToolSelected(0, AnnotationTool.Pen);
                for (int x = 40; x <= 140; x += 10)
                {
                    annotations.HandleMouseMove(0, x, 60, true, false);
                    Pump(0.05);
                }
                annotations.HandleMouseMove(0, 140, 60, false, false);
                Pump(0.5);

                // The pen's own colour, blue-grey (112, 146, 190), is drawn: blue above red.
                Color drawn;
                using (Bitmap image = annotations.CreateFinalImage())
                {
                    drawn = image.GetPixel(90, 60);
                }
                Assert.True(drawn.A > 200, "no stroke at (90, 60): " + drawn);
                Assert.True(drawn.B > drawn.R, "pen colour drawn as " + drawn);

                annotations.Undo();
                using (Bitmap image = annotations.CreateFinalImage())
                {
                    Assert.Equal(0, image.GetPixel(90, 60).A);
                }
            }
            finally
            {
                annotations.Dispose();
                window.Destroy();
            }
        }

        /// <summary>Runs the GTK loop, where the drawing thread's work is carried out.</summary>
        private static void Pump(double seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                while (Gtk.Application.EventsPending())
                {
                    Gtk.Application.RunIteration(false);
                }
                System.Threading.Thread.Sleep(10);
            }
        }
    }
}
