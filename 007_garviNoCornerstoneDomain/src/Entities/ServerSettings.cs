using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// Represents a persisted ServerSettings
    /// </summary>
    public class ServerSettings : Entity, IServerSettings
    {
        private int authSessionTimeoutMinutes;
        private long systemwideFilespaceAllocation;
        private long perUserFilespaceAllocation;
        private bool canClientUpdate;
        private string databaseVersion;

        /// <summary>
        /// Instantiates a new instance of ServerSettings.
        /// </summary>
        public ServerSettings()
        {            
        }

        /// <summary>
        /// Initializes the entity instance; used when a new entity is created so that default values may be assigned to properties.
        /// </summary>
        public override void InitializeNewInstance()
        {
            // Base initialization runs first so the defaults below are applied on top of whatever
            // the base entity sets, not overwritten by it.
            base.InitializeNewInstance();
            
            // Set initial values.
            AuthSessionTimeoutMinutes = 20;
            // 1024 * 1024 * 25 = 26,214,400 bytes, computed in int arithmetic and widened to long
            // on assignment; it stays well under int.MaxValue.
            PerUserFilespaceAllocation = 1024 * 1024 * 25;  // 25MB
            // The cast to long must stay on the first operand: 1024^3 = 1,073,741,824 fits in int,
            // but any larger multiple such as 2GB would overflow int before the widening.
            SystemwideFilespaceAllocation = (long)1024 * 1024 * 1024; // 1GB
            CanClientUpdate = true;
        }



        /// <summary>
        /// Gets or sets the AuthSessionTimeoutMinutes.
        /// </summary>
        /// <value>The AuthSessionTimeoutMinutes.</value>
        public virtual int AuthSessionTimeoutMinutes
        {
            get { return this.authSessionTimeoutMinutes; }
            set { SetProperty<int>("AuthSessionTimeoutMinutes", ref this.authSessionTimeoutMinutes, value); }
        }

        /// <summary>
        /// Gets or sets the SystemwideFilespaceAllocation.
        /// </summary>
        /// <value>The SystemwideFilespaceAllocation.</value>
        public virtual long SystemwideFilespaceAllocation
        {
            get { return this.systemwideFilespaceAllocation; }
            set { SetProperty<long>("SystemwideFilespaceAllocation", ref this.systemwideFilespaceAllocation, value); }
        }

        /// <summary>
        /// Gets or sets the PerUserFilespaceAllocation.
        /// </summary>
        /// <value>The PerUserFilespaceAllocation.</value>
        public virtual long PerUserFilespaceAllocation
        {
            get { return this.perUserFilespaceAllocation; }
            set { SetProperty<long>("PerUserFilespaceAllocation", ref this.perUserFilespaceAllocation, value); }
        }

        /// <summary>
        /// Gets or sets whether the client can update
        /// </summary>
        /// <value>The CanClientUpdate.</value>
        public virtual bool CanClientUpdate
        {
            get { return this.canClientUpdate; }
            set { SetProperty<bool>("CanClientUpdate", ref this.canClientUpdate, value); }
        }

        /// <summary>
        /// Gets or sets the current database version.
        /// </summary>
        /// <value>The DatabaseVersion.</value>
        public virtual string DatabaseVersion
        {
            get { return this.databaseVersion; }
            set { SetProperty<string>("DatabaseVersion", ref this.databaseVersion, value); }
        }

        /// <summary>
        /// Generates schema.
        /// </summary>
        /// <param name="session">The session.</param>
        [SchemaGenerationMethod(Order = 2900)]
        public static void GenerateInitialServerSettings(IPersistenceSession session)
        {
            // Only one settings record is expected; GenerateInitialServerSettings creates it when
            // none exist and otherwise leaves the existing one untouched, so rerunning schema
            // generation adds no duplicate.
            IServerSettings serverSettings = null;

            // Any single existing record is enough to skip creation; the loop stops at the first
            // one returned.
            foreach (IServerSettings s in ApplicationContainer.Instance.ResolveConcrete<Cornerstone.Domain.Repositories.IServerSettingsRepository>().GetAll())
            {
                serverSettings = s;
                break;
            }

            if (serverSettings == null)
            {
                // Create is expected to hand back a new instance with InitializeNewInstance
                // defaults applied, which is then persisted immediately.
                serverSettings = ApplicationContainer.Instance.ResolveConcrete<Cornerstone.Domain.Repositories.IServerSettingsRepository>().Create();
                ApplicationContainer.Instance.ResolveConcrete<Cornerstone.Domain.Repositories.IServerSettingsRepository>().Save(serverSettings);
            }
        }
    }
}
