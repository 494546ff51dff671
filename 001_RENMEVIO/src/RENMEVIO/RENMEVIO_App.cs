/*
 * Holds the active application descriptor and derives folder paths from the executing assembly's
 * directory. As a CAD extension it wires up the plugin on load. It loads texts and initializes the
 * point repository, then re-initializes the repository on each document activation. It reads the
 * scales config and links the reactors, so a paste pauses point-move handling and elevation or
 * number changes drive their updaters. Initialize does nothing until SetApplication has supplied a
 * descriptor, and after that it runs once.
 */
using System;
using System.IO;
using System.Reflection;
using ZwSoft.ZwCAD.Runtime;

namespace RENMEVIO
{
    public abstract class DTM_Application
    {
        public abstract string Code { get; }
        public abstract string Name { get; }
        public abstract string Version { get; }
    }

    public class RENMEVIO_Application
    {
        /// <summary>
        /// Shared by every static property below; the name and version properties throw
        /// NullReferenceException while it is null, so check IsSet first.
        /// </summary>
        static DTM_Application App;
        public static void SetApplication(DTM_Application app)
        {
            App = app;
        }
        public static bool IsSet => App != null;
        public static String Name => App.Code;
        public static String FullName => App.Name;
        public static String Version => App.Version;
        /// <summary>
        /// AppPath already ends with a backslash, so an assembly in C:\Plug gives C:\Plug\Appdata\.
        /// </summary>
        public static String AppDataPath => AppPath + @"Appdata\";
        public static String AppPath => Location + @"\";
        /// <summary>
        /// Per-user folder keyed by the descriptor's Name and Version, so each version keeps
        /// separate settings.
        /// </summary>
        public static String UserAppData => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + $@"\ExampleVendor\{FullName}\{Version}\";
        public static String TemplatesPath => AppPath + @"Templates\";
        public static String Location => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    }

    public class RENMEVIO_Module : IExtensionApplication
    {
        static DocumentCollectionReactor _docsReactor;
        static bool _initialized;

        public void Initialize()
        {
            // Returning before _initialized is set means a call made before SetApplication can be
            // repeated later and still run.
            if(!RENMEVIO_Application.IsSet || _initialized)
                return;
            _initialized = true;
            DTM.UI.DTM_Texts.Initialize(RENMEVIO_Application.Location + "\\DTM_LP.dll");

            // Guards against subscribing the activation handler twice, which would initialize the
            // repository twice per activation.
            if (_docsReactor == null)
            {
                _docsReactor = new DocumentCollectionReactor();
                ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += _docsReactor.OnDocumentActivated;
                Model.PointsRepo.Initialize();
            }
            UI.LabelingReactor.Initialize();
            UI.LabelingReactor.InitDrawingNewOrOpen();
            var scalesReader = new DTM.Services.ScalesReader(RENMEVIO_Application.AppDataPath + @"Scales.cfg");
            // The handler is attached before Scales is read below.
            scalesReader.FileNotFound += ScalesConfigNotFound;
            DTM.Model.ScalesList.Scales = scalesReader.Scales;

            UI.PointMoveReactor.Initialize();
            UI.Reactors.PointPasteReactor.Initialize();
            // While a paste runs, the move reactor is disabled, so pasted points are not treated
            // as moved points.
            UI.Reactors.PointPasteReactor.PastingStarted += UI.PointMoveReactor.Disable;
            UI.Reactors.PointPasteReactor.PastingDone += UI.PointMoveReactor.Enable;
            UI.Reactors.PointElevation.Initialize();
            UI.Reactors.PointElevation.HChanged += Services.PointElevationUpdater.Evaluate;
            UI.Reactors.PointNumber.Initialize();
            UI.Reactors.PointNumber.NumberChanged += Services.PointNumberUpdater.Evaluate;

            ZWLibrary.ZWPrinter.Print(Environment.NewLine + "RENMEVIO_Module loaded");
        }

        private void ScalesConfigNotFound(string path)
        {
            ZWLibrary.ZWPrinter.Print(Environment.NewLine + "File not found: " + path);
        }

        /// <summary>
        /// Shuts down the labeling reactor; the other reactors and the activation handler stay
        /// attached.
        /// </summary>
        public void Terminate()
        {
            UI.LabelingReactor.Terminate();
        }

        private class DocumentCollectionReactor
        {

            public void OnDocumentActivated(object sender, ZwSoft.ZwCAD.ApplicationServices.DocumentCollectionEventArgs e)
            {
                Model.PointsRepo.Initialize();
            }
        }
    }
}
