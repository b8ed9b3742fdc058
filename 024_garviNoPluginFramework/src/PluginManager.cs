/*
 * Finds plugin assemblies on disk, creates each IPlugin type they contain, and answers UI messages
 * about those plugins through the application's message router. The constructor only registers
 * seven handlers; they find plugins only after LoadPlugins has filled the shared dictionary keyed
 * by plugin Id, and the handlers that target one plugin look it up through GetPlugin. Settings and
 * options travel as lists of PluginDataField built by reflecting over public properties marked
 * with PluginUIAttribute, and incoming field values are written back onto those same properties by
 * name. User settings are kept as XML in a per-plugin file named from the Id, read in LoadPlugins
 * and rewritten when activity or settings change.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Reflection;

using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.PluginFramework
{
    /// <summary>
    /// The plugin manager instantiates, loads settings, and invokes actions on plugins.
    /// </summary>
    public class PluginManager : IPluginManager
    {
        /// <summary>
        /// Resolved once, when the type is first initialized, so the container must already provide
        /// an ILogManager by then; every instance shares this logger.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance
            .ResolveConcrete<ILogManager>().GetLogger(typeof(PluginManager));

        /// <summary>
        /// Loaded plugins keyed by their Id. LoadPlugins assigns through the indexer, so a second
        /// plugin reporting an Id already present replaces the first rather than throwing.
        /// </summary>
        private Dictionary<Guid, IPlugin> plugins = new Dictionary<Guid, IPlugin>();

        /// <summary>
        /// Creating a manager wires up its handlers but loads nothing; until LoadPlugins runs,
        /// every lookup returns null and the available-plugins reply lists no plugins.
        /// </summary>
        public PluginManager()
        {
            // Registers the assembly that declares PluginManager and its message types with
            // MessageSerializer, before any handler for those types is added.
            MessageSerializer.AddMessagingAssembly(GetType().Assembly);

            // Each handler is bound to this instance, so messages reach this manager's own
            // dictionary; the router is resolved again from the container for every registration.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<
                SteamPunkMessaging.AvailablePluginsMessage>(
                    HandleAvailablePluginsMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<
                PluginSettingsMessage>(
                    HandlePluginSettingsMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<
                PluginOptionsMessage>(
                    HandlePluginOptionsMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<
                PluginManyOfManyChangedMessage>(
                    HandlePluginManyOfManyChangedMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<
                SteamPunkMessaging.ResendTestMessage>(
                    HandleResendTestMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<
                SteamPunkMessaging.StartSelfPacedTestResultMessage>(
                    HandleStartSelfPacedTestResultMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<
                SteamPunkMessaging.PluginActiveMessage>(
                    HandlePluginActiveMessage);
        }

        /// <summary>
        /// Return a plugin of the ID if it has been loaded.
        /// </summary>
        public IPlugin GetPlugin(Guid id)
        {
            IPlugin plugin = null;
            // An Id that was never loaded yields null instead of throwing; every single-plugin
            // handler tests for null before use.
            if (plugins.ContainsKey(id)) {
                plugin = plugins[id];
            }
            return plugin;
        }

        /// <summary>
        /// Load plugins and save their large and small logos as files.
        /// </summary>
        public void LoadPlugins()
        {
            // The search folder depends on the process working directory: on Mac it is its
            // Contents/Resources subfolder, elsewhere the directory itself.
            string appDir = Platform.isMac
                ? Path.Combine(Environment.CurrentDirectory,
                    "Contents/Resources/")
                        : Environment.CurrentDirectory;
            // A missing folder leaves the dictionary empty without any log entry.
            if (Directory.Exists(appDir)) {
                try {
                    // Only file names ending in .InsightPlugin.dll are considered; other
                    // assemblies beside them are ignored.
                    foreach (string file in
                            Directory.GetFiles(appDir, "*.InsightPlugin.dll")) {
                        // The per-file try means a file that fails to load is logged at error
                        // level and the scan moves on to the next file.
                        try {
                            // Reads the assembly identity from the file, then loads the assembly
                            // through that name.
                            AssemblyName assemblyName =
                                AssemblyName.GetAssemblyName(file);
                            Assembly assembly = Assembly.Load(assemblyName);

                            // GetTypes lists every type in the assembly; if it throws, the
                            // file-level catch logs it and no plugin from that file is created.
                            foreach (Type type in assembly.GetTypes()) {
                                try {
                                    // IsAssignableFrom is also true for interfaces and abstract
                                    // classes that extend IPlugin; CreateInstance throws for
                                    // those, and the per-type catch logs a warning and continues
                                    // with the next type.
                                    if (typeof(IPlugin).IsAssignableFrom(type)) {
                                        // Needs a public parameterless constructor; without one
                                        // the throw is caught per type like any other failure.
                                        IPlugin plugin =
                                            (IPlugin)Activator
                                                .CreateInstance(type);

                                        /* Remember the plugin by its ID.
                                         */
                                        plugins[plugin.Id] = plugin;

                                        /* Save the large and small logo
                                         * images.
                                         */
                                        string filePath = Path.Combine(
                                            ApplicationContainer.Instance
                                                .ResolveConcrete<
                                                    IPlatformPathManager>()
                                                        .DefaultDataPath,
                                            plugin.Id.ToString()
                                                .Replace("{", "")
                                                    .Replace("}", "")
                                                        .Replace("-", "")
                                                            + ".png");
                                        // The Id is already in the dictionary, so if Manifest or a
                                        // logo is null or the save fails, the plugin stays loaded
                                        // but its saved settings are never read. The file stem is
                                        // the Id with braces and hyphens removed:
                                        // 0f8fad5b-d9cb-469f-a165-70867728950e gives
                                        // 0f8fad5bd9cb469fa16570867728950e.png in DefaultDataPath.
                                        plugin.Manifest.LargeLogo
                                            .Save(filePath);
                                        // Same stem with a -Small.png suffix, so both logo files
                                        // for one plugin sit side by side and are overwritten on
                                        // each load.
                                        filePath = Path.Combine(
                                            ApplicationContainer.Instance
                                                .ResolveConcrete<
                                                    IPlatformPathManager>()
                                                        .DefaultDataPath,
                                            plugin.Id.ToString()
                                                .Replace("{", "")
                                                    .Replace("}", "")
                                                        .Replace("-", "")
                                                            + "-Small.png");
                                        plugin.Manifest.SmallLogo
                                            .Save(filePath);

                                        /* Load and apply any saved user
                                         * setttings.
                                         */
                                        try {
                                            // Uses the same Id stem as the logo files, wrapped as
                                            // PluginSettings-<stem>.xml by GetSettingsFilename.
                                            string settingsFilename =
                                                GetSettingsFilename(plugin);

                                            // No file leaves the settings object the plugin
                                            // created for itself in place.
                                            if (File.Exists(settingsFilename)) {
                                                // The serializer is built from the runtime type of
                                                // the current UserSettings, so the plugin must hand
                                                // out a non-null instance of its concrete settings
                                                // class before loading; a null here throws and lands
                                                // in the warning catch below.
                                                XmlSerializer xmlSerializer =
                                                    new XmlSerializer(plugin
                                                        .UserSettings.GetType());
                                                using (FileStream fs =
                                                        new FileStream(
                                                            settingsFilename,
                                                            FileMode.Open,
                                                            FileAccess.Read)) {
                                                    // The deserialized object replaces the plugin's
                                                    // settings wholesale through the setter; values
                                                    // missing from the file come from the settings
                                                    // class's own defaults, since XmlSerializer
                                                    // constructs a new instance.
                                                    plugin.UserSettings =
                                                        (PluginUserSettings)
                                                            xmlSerializer
                                                                .Deserialize(fs);
                                                }
                                                // Logs through the settings object's ToString, which
                                                // the concrete settings class may override.
                                                log.Debug(
                                                    "Deserialized user settings"
                                                        + " for plugin "
                                                            + plugin.Manifest
                                                                .Name
                                                                    + " as "
                                                                        + plugin
                                                                            .UserSettings
                                                                                .
                                                                                    ToString());
                                            } else {
                                                log.Debug("No user settings" +
                                                    " found for plugin "
                                                        + plugin.Manifest.Name);
                                            }
                                        } catch (Exception ex) {
                                            // A corrupt or unreadable file is only a warning: the
                                            // plugin stays registered with whatever settings it
                                            // already had, and the scan continues.
                                            log.Warn(
                                                "Failed to read plugin"
                                                    + " settings",
                                                    ex);
                                        }
                                    }
                                } catch (Exception ex) {
                                    // Catches per-type failures, including failed construction and
                                    // logo saving, so one broken type does not stop other types in
                                    // the same assembly.
                                    log.Warn("Error while inspecting plugin" +
                                        " type [" + type + "]", ex);
                                }
                            }
                        } catch (Exception ex) {
                            log.Error("Error loading plugin [" + file +
                                "]", ex);
                        }
                    }
                } catch (Exception ex) {
                    // Outer guard for failures in listing the folder itself, such as GetFiles
                    // throwing; reaching it ends the whole scan.
                    log.Error("Error loading plugins", ex);
                }
            }
        }

        /// <summary>
        /// Send the message to initialize plugin settings UI.
        /// </summary>
        private void SendPluginSettings(IPlugin plugin,
                PluginSettingsMessage settingsMsg)
        {
            // The passed-in message is reused: its Id, activity flag and field list are
            // overwritten, and for a Get request the same object goes back out.
            settingsMsg.PluginId = plugin.Id;
            settingsMsg.IsActive = plugin.UserSettings.IsActive;
            // Clearing first discards any fields the caller put in, so the list is rebuilt only
            // from the settings class.
            settingsMsg.Fields.Clear();
            // Only public instance properties are inspected, in whatever order reflection returns
            // them; properties without PluginUIAttribute produce no field.
            foreach (PropertyInfo pi in plugin.UserSettings.GetType()
                    .GetProperties(
                        BindingFlags.Instance | BindingFlags.Public)) {
                // Inherited attributes are searched too, and the loop stops at the first
                // PluginUIAttribute.
                foreach (object attr in pi.GetCustomAttributes(true)) {
                    PluginUIAttribute uiAttr = attr as PluginUIAttribute;
                    if (uiAttr != null) {
                        // Label goes through PluginUIAttribute's localizing getter; the other
                        // attribute values and the property name are copied as they are.
                        settingsMsg.Fields.Add(new PluginDataField() {
                            Label = uiAttr.Label, IsRequired =
                                uiAttr.IsRequired, UIType =
                                    uiAttr.UIType, MinLength =
                                        uiAttr.MinLength, MaxLength =
                                            uiAttr.MaxLength, PropertyName =
                                                pi.Name
                            });

                        // The value is attached to the field just added, at index Count - 1, after
                        // Convert.ChangeType to the declared type; a null value leaves that
                        // field's Value as PluginDataField starts it.
                        object value = pi.GetValue(plugin.UserSettings);
                        if (value != null) {
                            settingsMsg.Fields[settingsMsg.Fields.Count - 1]
                                .Value = Convert.ChangeType(value,
                                    pi.PropertyType);
                        }
                        break;
                    }
                }
            }
            // Action is forced to Set even when the request was a Get, marking the message as one
            // that carries values.
            settingsMsg.Action = PluginSettingsMessage
                .PluginSettingsAction.Set;
            // Results holds the status text stored by the last Set in HandlePluginSettingsMessage,
            // so the UI can show the outcome of the previous validation.
            settingsMsg.Results = plugin.UserSettings.Results;
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>()
                .HandleMessage(settingsMsg, this);
        }

        /// <summary>
        /// Send the message to initialize plugin options UI.
        /// </summary>
        private void SendPluginOptions(IPlugin plugin,
                PluginOptionsMessage optionsMsg, object optionsContainer)
        {
            // Mirrors SendPluginSettings for an arbitrary container object, import options or user
            // settings, but sends no activity flag or Results.
            optionsMsg.PluginId = plugin.Id;
            optionsMsg.Fields.Clear();
            // The container's runtime type decides which properties become fields, so a subclass's
            // own marked properties are included.
            foreach (PropertyInfo pi in optionsContainer.GetType()
                    .GetProperties(BindingFlags.Instance | BindingFlags.Public)) {
                foreach (object attr in pi.GetCustomAttributes(true)) {
                    PluginUIAttribute uiAttr = attr as PluginUIAttribute;
                    if (uiAttr != null) {
                        optionsMsg.Fields.Add(new PluginDataField() {
                            Label = uiAttr.Label, IsRequired =
                                uiAttr.IsRequired, UIType =
                                uiAttr.UIType, MinLength = uiAttr.MinLength,
                                MaxLength = uiAttr.MaxLength,
                                PropertyName = pi.Name
                            });

                        // Reads the current value from the same container whose properties defined
                        // the field.
                        object value = pi.GetValue(optionsContainer);
                        if (value != null) {
                            optionsMsg.Fields[optionsMsg.Fields.Count - 1]
                                .Value = Convert.ChangeType(value,
                                    pi.PropertyType);
                        }
                        break;
                    }
                }
            }
            optionsMsg.Action = PluginOptionsMessage.PluginOptionsAction.Set;
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>()
                .HandleMessage(optionsMsg, this);
        }

        /// <summary>
        /// Get the name of the file in which the plugin settings are saved.
        /// </summary>
        private string GetSettingsFilename(IPlugin plugin)
        {
            // For Id 0f8fad5b-d9cb-469f-a165-70867728950e the name is
            // PluginSettings-0f8fad5bd9cb469fa16570867728950e.xml, placed by GetDataFilename.
            // Loading, activity changes and settings saves all go through here, so they read and
            // write the same file.
            return ApplicationContainer.Instance.ResolveConcrete<
                IPlatformPathManager>().GetDataFilename("PluginSettings-" +
                    plugin.Id.ToString().Replace("{", string.Empty).Replace("}",
                        string.Empty).Replace("-", string.Empty) + ".xml");
        }

        /// <summary>
        /// Attempt to resync roster if test started successfully.
        /// </summary>
        private void HandleStartSelfPacedTestResultMessage(
                SteamPunkMessaging.StartSelfPacedTestResultMessage startTestMsg)
        {
            // Failed test starts are ignored; only a successful start triggers a roster sync.
            if (startTestMsg.Success) {
                IPlugin plugin = GetPlugin(startTestMsg.PluginId);
                // An unknown Id or a plugin that does not advertise SyncRoster is skipped
                // silently, with no log entry.
                if (plugin != null &&
                        plugin.Capabilities.Contains(
                            PluginCapability.SyncRoster)) {
                    // The session lookup and the plugin's roster work run together inside one
                    // read-and-write persistence session.
                    ApplicationContainer.Instance.ResolveConcrete<
                            IPersistenceSessionManager>()
                                .DoTransactedWork(
                                    SessionType.ReadAndWrite,
                                    delegate(IPersistenceSession session) {
                        // When no self-paced session is current, course stays null and SyncRoster
                        // is still called with null, so implementations must accept it.
                        ICourse course = null;
                        ITeachingSession teachingSession =
                            ApplicationContainer.Instance.ResolveConcrete<
                                    ITeachingSessionRepository>()
                                        .GetCurrentSelfPacedSession();
                        if (teachingSession != null) {
                            course = teachingSession.Course;
                        }

                        // Sync errors are logged and not rethrown, so no exception leaves the
                        // transaction delegate from here.
                        try {
                            plugin.SyncRoster(course);
                        } catch (Exception ex) {
                            log.Error("Failed to sync roster while starting" +
                                " test - will let test proceed anyway", ex);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Handle a user changing activity setting for a plugin.
        /// </summary>
        private void HandlePluginActiveMessage(
                SteamPunkMessaging.PluginActiveMessage activeMsg)
        {
            IPlugin plugin = GetPlugin(activeMsg.PluginId);
            if (plugin == null) {
                log.Error("Request for plugin that doesn't exist [" +
                    activeMsg.PluginId + "]");
            } else {
                // A plugin without a settings object ignores the change without any log entry.
                if (plugin.UserSettings != null) {
                    // Only the flag changes in memory, but the whole settings object is then
                    // written out, including every other value already on it.
                    plugin.UserSettings.IsActive = activeMsg.IsActive;
                    /* Save settings in case the application shutds down
                     * before the plugin is ever used.
                     */
                    string settingsFilename = GetSettingsFilename(plugin);
                    // FileMode.Create truncates an existing file, so the file holds exactly the
                    // current serialized settings.
                    XmlSerializer xmlSerializer = 
                        new XmlSerializer(plugin.UserSettings.GetType());
                    using (FileStream fs = new FileStream(
                            settingsFilename,
                                FileMode.Create, FileAccess.ReadWrite)) {
                        xmlSerializer.Serialize(fs,
                            plugin.UserSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Handle a user changing settings on a many of many list.
        /// </summary>
        private void HandlePluginManyOfManyChangedMessage(
            PluginManyOfManyChangedMessage manyOfManyChangedMsg)
        {
            IPlugin plugin = GetPlugin(
                manyOfManyChangedMsg.PluginId);
            if (plugin == null) {
                log.Error("Request for plugin that doesn't exist [" +
                    manyOfManyChangedMsg.PluginId + "]");
            } else {
                PluginOptions options = null;
                // Only the two import contexts have a selectable options object; Settings or any
                // other context leaves options null.
                if (manyOfManyChangedMsg.Context ==
                        PluginOptionsContext.ImportRoster) {
                    options = plugin.ImportRosterOptions;
                } else if (manyOfManyChangedMsg.Context ==
                        PluginOptionsContext.ImportTest)
                {
                    options = plugin.ImportTestOptions;
                }

                // With no options, the error is logged and the UI gets no result message at all
                // for this change.
                if (options == null) {
                    log.Error("No options for many of many change in context [" +
                        manyOfManyChangedMsg.Context + "]");
                    return;
                }
                // The options object itself records the selection for the named property and item
                // key.
                options.SetManyOfManySelection(manyOfManyChangedMsg.PropertyName,
                        manyOfManyChangedMsg.ItemKey,
                            manyOfManyChangedMsg.IsSelected);

                // The reply echoes Id and context and reports IsReady as computed after the
                // selection change.
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().
                    HandleMessage(new PluginManyOfManyChangedResultMessage() {
                        PluginId = manyOfManyChangedMsg.PluginId,
                        Context = manyOfManyChangedMsg.Context,
                        IsReady = options.IsReady
                    }, this);
            }
        }

        /// <summary>
        /// Handle a plugin options message - could be a get or a set.
        /// </summary>
        private void HandlePluginOptionsMessage(
                PluginOptionsMessage optionsMsg)
        {
            IPlugin plugin = GetPlugin(optionsMsg.PluginId);
            if (plugin == null) {
                log.Error("Request for plugin that doesn't exist [" +
                    optionsMsg.PluginId + "]");
            } else {
                // Unlike the many-of-many handler, any context other than the two imports,
                // Settings included, falls through to the plugin's UserSettings.
                object optionsContainer = null;
                if (optionsMsg.Context ==
                        PluginOptionsContext.ImportRoster) {
                    optionsContainer = plugin.ImportRosterOptions;
                } else if (optionsMsg.Context ==
                        PluginOptionsContext.ImportTest) {
                    optionsContainer = plugin.ImportTestOptions;
                } else {
                    optionsContainer = plugin.UserSettings;
                }

                /* Expected to be null only when trying to export syncing
                 * a test that has already been synced, and test sync + results
                 * combined aren't supported.
                 */
                if (optionsContainer == null) {
                    log.Warn("No options received from context.");
                    PluginOptionsResultMessage resultsMsg =
                        new PluginOptionsResultMessage();
                    resultsMsg.Context = optionsMsg.Context;
                    // The status is the literal ImportFailure, the failure text is fixed whatever
                    // the context, and this reply carries no PluginId.
                    resultsMsg.OverallStatus = "ImportFailure";
                    resultsMsg.FailureMessage = "Invalid partner selected. "
                        + "Please try again.";
                    ApplicationContainer.Instance.ResolveConcrete<
                            IMessageRouter>()
                                .HandleMessage(resultsMsg);
                } else {
                    if (optionsMsg.Action == PluginOptionsMessage.
                            PluginOptionsAction.Get) {
                        // Get fills the fields first, then lets the plugin refresh choices for
                        // each list-type field. Choices are refreshed only when the container is
                        // a PluginOptions, as in the import contexts.
                        SendPluginOptions(plugin, optionsMsg, optionsContainer);
                        PluginOptions fieldOptions = optionsContainer as PluginOptions;
                        // Walks the fields SendPluginOptions just rebuilt, after that message has
                        // already been routed, so choice refreshes follow the values sent to the
                        // UI.
                        foreach (PluginDataField field in optionsMsg.Fields) {
                            if (fieldOptions != null &&
                                    (field.UIType == UIType.OneOfMany ||
                                    field.UIType == UIType.ManyOfMany))
                            {
                                plugin.HandleFieldChoicesChanged(
                                    field.PropertyName, optionsMsg.Context,
                                        fieldOptions,
                                            field.UIType);
                            }
                        }
                    } else if (optionsMsg.Action ==
                            PluginOptionsMessage.PluginOptionsAction
                                .Set) {
                        // Set writes the UI's values onto the container but, unlike the settings
                        // handler, neither calls ValidateSettings nor saves anything to disk, even
                        // when the container is UserSettings.
                        PluginOptionsResultMessage resultMsg =
                            new PluginOptionsResultMessage();
                        resultMsg.Context = optionsMsg.Context;
                        // Status starts as the verified text and is overwritten by any failure
                        // below; it is never reset, so one failing field leaves it failed.
                        resultMsg.OverallStatus = string.Format(
                            DomainStrings.PluginSettingsVerified,
                                plugin.Manifest.ShortName);
                        resultMsg.PluginId = plugin.Id;
                        // The loop index i is what goes into ValidationErrorFieldIndices, so
                        // reported indices match positions in the incoming Fields list.
                        for (int i = 0; i < optionsMsg.Fields.Count; ++i) {
                            PluginDataField fieldData = optionsMsg.Fields[i];
                            PropertyInfo propInfo = optionsContainer.GetType()
                                .GetProperty(fieldData.PropertyName, BindingFlags
                                    .Instance | BindingFlags.Public);
                            // An unknown property name is logged and skipped without touching the
                            // status, so the reply can still read as verified.
                            if (propInfo == null) {
                                log.Error("Failed to access plugin settings" +
                                    " property called [" +
                                        fieldData.PropertyName + "]");
                            } else {
                                // Null values are skipped, leaving the property as it was; the
                                // settings handler instead assigns them.
                                if (fieldData.Value != null) {
                                    try {
                                        // Values are converted to the property's type first: a
                                        // field value of "30" for an int property becomes 30. A
                                        // value that cannot convert throws before the setter runs
                                        // and reaches the general catch below, not the invocation
                                        // catch.
                                        propInfo.SetValue(optionsContainer,
                                            Convert.ChangeType(
                                                fieldData.Value,
                                                propInfo.PropertyType), null);
                                    } catch (TargetInvocationException ex) {
                                        /**
                                         * We're handling arguable programmer
                                         * errors at a different layer of the
                                         * code, but need to handle the
                                         * effects of user errors (bad data input)
                                         * gracefully.
                                         */
                                        resultMsg.OverallStatus =
                                            DomainStrings
                                                .PluginSettingsInvalid;
                                        // The invocation exception wraps whatever the setter
                                        // threw; only a ValidationException or ArgumentException
                                        // from the setter is reported against a field index, while
                                        // any other setter failure marks the status invalid but
                                        // names no field.
                                        ValidationException validationEx
                                            = ex.InnerException 
                                                as ValidationException;
                                        ArgumentException argEx
                                            = ex.InnerException 
                                                as ArgumentException;
                                        if (validationEx != null ||
                                                argEx != null) {
                                            resultMsg.
                                                ValidationErrorFieldIndices
                                                    .Add(i);
                                            resultMsg
                                                .ValidationErrorMessages.
                                                    Add(ex.InnerException
                                                        .Message);
                                        }
                                    } catch (Exception ex) {
                                        // Reached for conversion failures and other errors outside
                                        // the setter; the raw exception text becomes the status,
                                        // and a later failure overwrites an earlier one.
                                        log.Error("Error setting plugin" +
                                            " settings value on field ["
                                                + propInfo.Name + "] to" +
                                                    " Value [" +
                                                        fieldData.Value +
                                                            "]", ex);
                                        resultMsg.OverallStatus
                                            = ex.Message;
                                    }
                                }
                            }
                        }
                        // IsReady is filled only for import options; for UserSettings it keeps the
                        // result message's default.
                        PluginOptions plOptions = optionsContainer as
                            PluginOptions;
                        if (plOptions != null)
                            resultMsg.IsReady = plOptions.IsReady;
                        ApplicationContainer.Instance.ResolveConcrete<
                                IMessageRouter>().HandleMessage(
                                    resultMsg);
                    } else {
                        // Get and Set are the only actions handled; anything else is logged and
                        // gets no reply.
                        log.Error("Received unsupported" +
                            " PluginImportOptionsMessage.PluginOptionsAction");
                    }
                }
            }
        }

        /// <summary>
        /// Handle a plugin settings message - either get or set.
        /// </summary>
        private void HandlePluginSettingsMessage(
                PluginSettingsMessage settingsMsg)
        {
            IPlugin plugin = GetPlugin(settingsMsg.PluginId);
            if (plugin == null) {
                log.Error("Request for plugin that doesn't exist [" +
                    settingsMsg.PluginId + "]");
            } else {
                PluginUserSettings userSettings = plugin.UserSettings;
                if (settingsMsg.Action == PluginSettingsMessage.
                        PluginSettingsAction.Get) {
                    // Get needs only SendPluginSettings, which fills and routes back the incoming
                    // message.
                    SendPluginSettings(plugin, settingsMsg);
                } else if (settingsMsg.Action ==
                        PluginSettingsMessage.PluginSettingsAction.Set) {
                    // The activity flag is applied first and stays applied even if field values
                    // fail below.
                    userSettings.IsActive = settingsMsg.IsActive;
                    PluginSettingsResultMessage resultMsg =
                        new PluginSettingsResultMessage();
                    resultMsg.PluginId = plugin.Id;
                    // Turns false on any setter or assignment failure and, with the index list,
                    // gates validation and saving.
                    bool valuesSet = true;
                    for (int i = 0; i < settingsMsg.Fields.Count; ++i) {
                        PluginDataField fieldData = settingsMsg.Fields[i];
                        PropertyInfo propInfo = userSettings.GetType()
                            .GetProperty(fieldData.PropertyName,
                                BindingFlags.Instance | BindingFlags.Public);
                        if (propInfo == null) {
                            log.Error("Failed to access plugin settings" +
                                " property called [" +
                                    fieldData.PropertyName + "]");
                        } else {
                            try {
                                // Values are assigned as sent, with no type conversion, unlike the
                                // options handler. A value of the wrong type makes SetValue throw
                                // ArgumentException directly, not wrapped, so it reaches the
                                // general catch and its message becomes the status instead of a
                                // field error.
                                propInfo.SetValue(userSettings,
                                    fieldData.Value, null);
                            } catch (TargetInvocationException ex) {
                                /**
                                 * We're handling arguable programmer
                                 * errors at a different layer of the
                                 * code, but need to handle the
                                 * effects of user errors (bad data input)
                                 * gracefully.
                                 */
                                valuesSet = false;
                                resultMsg.OverallStatus =
                                    DomainStrings.PluginSettingsInvalid;
                                // Only a ValidationException or ArgumentException thrown by the
                                // setter is tied to field index i; other setter exceptions mark
                                // the result invalid without naming a field.
                                ValidationException validationEx
                                    = ex.InnerException 
                                        as ValidationException;
                                ArgumentException argEx
                                    = ex.InnerException 
                                        as ArgumentException;
                                if (validationEx != null || argEx != null) {
                                    resultMsg.ValidationErrorFieldIndices
                                        .Add(i);
                                    resultMsg
                                        .ValidationErrorMessages
                                            .Add(ex.InnerException.Message);
                                }
                            } catch (Exception ex) {
                                valuesSet = false;
                                log.Error("Error setting plugin settings" +
                                    " value on field [" + propInfo.Name +
                                        "] to Value [" + fieldData.Value + 
                                            "]", ex);
                                resultMsg.OverallStatus = ex.Message;
                            }
                        }
                    }
                    // Validation and saving happen only when the message marks the plugin active
                    // and every field was set; an inactive Set changes values in memory without
                    // saving them, and IsValid stays false.
                    if (settingsMsg.IsActive && valuesSet &&
                            0 == resultMsg.ValidationErrorFieldIndices.Count) {
                        try {
                            // ValidateSettings signals failure by throwing; its message becomes
                            // the status and IsValid stays false.
                            plugin.ValidateSettings();
                            resultMsg.IsValid = true;
                            resultMsg.OverallStatus = string.Format(
                                DomainStrings.PluginSettingsVerified,
                                    plugin.Manifest.ShortName);
                        } catch(Exception ex) {
                            resultMsg.OverallStatus = ex.Message;
                        }
                        // The status is stored on the settings and written to the file whether or
                        // not validation passed, so the next SendPluginSettings shows it.
                        plugin.UserSettings.Results = resultMsg.OverallStatus;
                        /* Save settings in case the application shutds down
                         * before the plugin is ever used.
                         */
                        string settingsFilename = GetSettingsFilename(plugin);
                        // Written with the same FileMode.Create rewrite as in
                        // HandlePluginActiveMessage, to the same file that LoadPlugins reads.
                        XmlSerializer xmlSerializer = 
                            new XmlSerializer(userSettings.GetType());
                        using (FileStream fs = new FileStream(settingsFilename,
                                FileMode.Create, FileAccess.ReadWrite)) {
                            xmlSerializer.Serialize(fs, userSettings);
                        }
                    }
                    // A result is routed for every Set, including inactive and failed ones.
                    ApplicationContainer.Instance.ResolveConcrete<
                            IMessageRouter>().HandleMessage(resultMsg);
                } else {
                    log.Error("Received unsupported PluginSettingsMessage" +
                        ".PluginSettingsAction");
                }
            }
        }

        /// <summary>
        /// Handle resend test message for a particular plugin and session.
        ///
        /// Sending of a test is always attempted.
        /// </summary>
        private void HandleResendTestMessage(
                SteamPunkMessaging.ResendTestMessage resendTestMsg)
        {
            IPlugin plugin = GetPlugin(resendTestMsg.PluginId);
            if (plugin == null) {
                log.Error("Request to send test to unknown plugin [" +
                    resendTestMsg.PluginId + "]");
            } else {
                ApplicationContainer.Instance.ResolveConcrete<
                        IPersistenceSessionManager>()
                            .DoTransactedWork(SessionType.ReadAndWrite,
                                    delegate(IPersistenceSession session) {
                    // The session is looked up by Id inside the transaction, so ExportTest works
                    // on an entity of that persistence session.
                    ITeachingSession teachingSession =
                        ApplicationContainer.Instance.ResolveConcrete<
                                ITeachingSessionRepository>()
                                    .GetById(resendTestMsg.TeachingSessionId);
                    if (teachingSession == null) {
                        log.Error("Attempt to resend test for session that" +
                            " can't be found [" +
                                resendTestMsg.TeachingSessionId + "]");
                    } else {
                        // Session Id, plugin Id and partner name are filled before export, so they
                        // are present whatever the export does.
                        PluginResendCompletedMessage completedMsg =
                            new PluginResendCompletedMessage();
                        completedMsg.SessionId = teachingSession.Id;
                        completedMsg.PluginId = plugin.Id;
                        completedMsg.PartnerName = teachingSession.PartnerName;

                        /* Resend the test, and return the values that may
                         * have been updated.
                         */
                        try {
                            // ExportTest is relied on to record its outcome on the session; the
                            // reply copies SentToPartnerSuccess and SentToPartnerTime from it
                            // afterwards.
                            plugin.ExportTest(teachingSession);
                            completedMsg.SentToPartnerSuccess =
                                teachingSession.SentToPartnerSuccess;
                            completedMsg.SentToPartnerTime =
                                teachingSession.SentToPartnerTime;
                        } catch (Exception) {
                            // An export exception is swallowed without logging and the same two
                            // fields are copied, so the UI gets a completion message either way,
                            // carrying whatever the session holds.
                            completedMsg.SentToPartnerSuccess =
                                teachingSession.SentToPartnerSuccess;
                            completedMsg.SentToPartnerTime =
                                teachingSession.SentToPartnerTime;
                        }

                        ApplicationContainer.Instance
                            .ResolveConcrete<IMessageRouter>()
                                .HandleMessage(completedMsg);
                    }
                });
            }
        }

        /// <summary>
        /// Provide UI with information about available plugins.
        /// </summary>
        private void HandleAvailablePluginsMessage(
                SteamPunkMessaging.AvailablePluginsMessage availableMsg)
        {
            /* Also clean up old image resource files which are now obsolete. */
            try {
                // Every PNG in the PluginImageRefs data folder is deleted on each request, before
                // fresh copies are written below.
                string resourcePath =
                    ApplicationContainer.Instance
                        .ResolveConcrete<IPlatformPathManager>()
                            .GetDataPath("PluginImageRefs");
                if (Directory.Exists(resourcePath)) {
                    foreach (string file in
                            Directory.GetFiles(resourcePath, "*.png")) {
                        // A file that cannot be deleted is logged and left in place; the cleanup
                        // keeps going.
                        try {
                            File.Delete(file);
                        } catch (Exception ex) {
                            log.Warn("Unable to remove obsolete plugin image " +
                                "file [" + file + "]", ex);
                        }
                    }
                }
            } catch (Exception ex) {
                log.Warn("Unable to cleanup obsolete plugin image files", 
                    ex);
            }

            /* Save the image files and provide the plugin availability and
             * image information in the message to the UI.
             */
            foreach (IPlugin plugin in plugins.Values) {
                // A new Guid per call gives each logo a fresh file name on every request, so the
                // URLs sent to the UI change each time.
                string smallLogoFilePath = ApplicationContainer.Instance
                    .ResolveConcrete<IPlatformPathManager>().GetUniqueDataFilename(
                        "PluginImageRefs", System.Guid.NewGuid(),
                            "-Small.png");
                string logoFilePath = ApplicationContainer.Instance
                    .ResolveConcrete<IPlatformPathManager>().GetUniqueDataFilename(
                        "PluginImageRefs", System.Guid.NewGuid(),
                            ".png");
                // Logos come from the in-memory manifest, not from the files LoadPlugins wrote
                // into DefaultDataPath.
                plugin.Manifest.LargeLogo.Save(logoFilePath);
                plugin.Manifest.SmallLogo.Save(smallLogoFilePath);
                availableMsg.AvailablePlugins.Add(
                    new SteamPunkMessaging.AvailablePlugin() {
                        Id = plugin.Id,
                        Name = plugin.Manifest.Name,
                        ShortName = plugin.Manifest.ShortName,
                        Active = plugin.UserSettings.IsActive,
                        LargeLogoUrl = "file://" +
                            logoFilePath.Replace("\\", "/"),
                        SmallLogoUrl = "file://" +
                            smallLogoFilePath.Replace("\\", "/"),
                        Capabilities = new List<PluginCapability>(
                            plugin.Capabilities)
                    });
            }
            // The incoming message, now filled with one entry per loaded plugin, is routed back
            // out with this manager as the second argument.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>()
                .HandleMessage(availableMsg, this);

            // Send plugin settings to UI for each plugin
            foreach (IPlugin plugin in plugins.Values) {
                // After the list goes out, each plugin's current settings follow as a fresh Set
                // message, so the UI has both availability and field values.
                SendPluginSettings(plugin, new PluginSettingsMessage() {
                    Action = PluginSettingsMessage.PluginSettingsAction.Set
                });
            }
        }
    }
}
