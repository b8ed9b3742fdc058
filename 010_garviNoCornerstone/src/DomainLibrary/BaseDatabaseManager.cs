/*
 * Runs attribute-marked static methods, taken from loaded assemblies that carry EntityAssembly, to
 * seed data around schema generation and to initialize the domain. GetAllEntityMethods finds and
 * orders those methods. LoadDatabaseWithData picks a session (a read/write transaction, or null
 * before generation) and hands it to ExecuteSchemaGenerationMethods, which filters each method
 * through ShouldExecuteSchemaGenerationMethod. GenerateSchema runs a data load and then a
 * post-generation pass, with entity validation switched off. InitializeDomain runs every
 * ApplicationInitializationMethod in one transaction and records success in
 * isApplicationInitialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.DomainLibrary
{
    public abstract class BaseDatabaseManager : IDatabaseManager
    {
        public virtual bool IsApplicationInitialized
        {
            get { return isApplicationInitialized; }
        }

        /// <summary>
        /// Becomes true only when a run of InitializeDomain finishes without an exception, and goes
        /// back to false at the start of each new run.
        /// </summary>
        protected bool isApplicationInitialized;

        protected bool shouldValidatePropertySet;

        /// <summary>
        /// Indicates whether single property validation should take part in EntityMediators. Only single entities will be oonsidered in single property validation. Set to false before any validation or save operations.
        /// </summary>
        public virtual bool ShouldValidatePropertySet
        {
            get { return shouldValidatePropertySet; }
            set { shouldValidatePropertySet = value; }
        }

        /// <summary>
        /// Resolved from the container when the type is first used, so the container must be able
        /// to supply an ILogManager by then.
        /// </summary>
        static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof (BaseDatabaseManager));

        public delegate void PersistenceSessionClosedHandler (IPersistenceSession session);

        public BaseDatabaseManager()
        {
        }

        public virtual void GenerateSchema(bool createTestData)
        {
            // Validation mode stays off for the whole load, and the finally block always ends it,
            // even when a step throws.
            Entity.BeginValidationMode(DataEntryMode.Off);

            try
            {
                LoadDatabaseWithData(createTestData);
                // The post-generation pass always gets false, so test data can only come from the
                // first load.
                ExecutePostGenerateSchemaTasks(false);
            }
            catch (Exception ex)
            {
                log.Error("Failed to generate schema", ex);
                // GetBaseException unwraps the innermost exception, for example the real error
                // inside a TargetInvocationException thrown by a reflected method.
                throw ex.GetBaseException();
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        public virtual void UpdateSchema()
        {
        }


        protected void ExecutePreGenerateSchemaTasks()
        {
            log.Debug("Performing Pre-RegenerateSchema tasks...");

            // The shared attribute object from the container is changed in place, so the event and
            // upgrade flag set here decide which methods the following load runs.
            ISchemaGenerationAttributes attrs = ApplicationContainer.Instance.ResolveConcrete<ISchemaGenerationAttributes>();
            attrs.IsUpgrade = false;
            attrs.SchemaGenerationEvent = SchemaGenerationEventType.PreSchemaGeneration;

            LoadDatabaseWithData(false, attrs);
        }

        void ExecutePostGenerateSchemaTasks(bool createTestData)
        {
            log.Debug("Performing Post-RegenerateSchema tasks...");

            ISchemaGenerationAttributes attrs = ApplicationContainer.Instance.ResolveConcrete<ISchemaGenerationAttributes>();
            attrs.IsUpgrade = false;
            attrs.SchemaGenerationEvent = SchemaGenerationEventType.PostSchemaGeneration;
            
            LoadDatabaseWithData(createTestData, attrs);
        }

        public virtual void LoadDatabaseWithData(bool createTestData)
        {
            LoadDatabaseWithData(createTestData, ApplicationContainer.Instance.ResolveConcrete<ISchemaGenerationAttributes>());
        }
        
        void ExecuteSchemaGenerationMethods(bool createTestData, ISchemaGenerationAttributes schemaAttributes, IPersistenceSession session)
        {
            List<System.Reflection.MethodInfo> methods = GetAllEntityMethods(typeof(SchemaGenerationMethod));

            foreach (System.Reflection.MethodInfo method in methods)
            {
                SchemaGenerationMethod schemaGenMethod = GetSchemaGenerationMethodAttribute(method.GetCustomAttributes(true));
                
                if (ShouldExecuteSchemaGenerationMethod(schemaGenMethod, schemaAttributes))
                {
                    log.Debug("Invoking SchemaGenerationMethod: " + method.Name);
                    
                    if (schemaAttributes.SchemaGenerationEvent != SchemaGenerationEventType.PreSchemaGeneration)
                    {
                        // A method with no parameters gets an empty argument array. Any other
                        // method gets the session as its only argument.
                        method.Invoke(null, method.GetParameters().Length == 0 ? new object[] { } : new object[] { session });
                    }
                    else
                    {
                        // Methods that take the session get null, since no session is open yet.
                        method.Invoke(null, method.GetParameters().Length == 0 ? new object[] { } : new object[] { session });
                    }
                }
            }

            // Test data is generated after the attributed methods, in the same session. It is then
            // flushed and the session cleared, so the entities are written and no longer tracked.
            if (createTestData)
            {
                ApplicationContainer.Instance.ResolveConcrete<ITestDataGenerator>().GenerateTestData(session);
                session.Flush();
                session.Clear();
            }
        }

        public virtual void LoadDatabaseWithData(bool createTestData, ISchemaGenerationAttributes schemaAttributes)
        {
            Entity.BeginValidationMode(DataEntryMode.Off);

            try
            {
                log.Debug("Loading Database with data...");

                // Work during and after generation runs inside a read/write transaction. Pre-
                // generation work runs with a null session, since the schema may not exist yet.
                if (schemaAttributes.SchemaGenerationEvent != SchemaGenerationEventType.PreSchemaGeneration)
                {
                    // Every method in this pass shares one read/write transaction, so a failure in
                    // any of them reaches the catch below.
                    ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, (session) =>
                    {
                        ExecuteSchemaGenerationMethods(createTestData, schemaAttributes, session);
                    });
                }
                else
                {
                    ExecuteSchemaGenerationMethods(createTestData, schemaAttributes, null);
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to load database with data", ex);
                throw ex.GetBaseException();
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        /// <summary>
        /// Returns true if the method should be executed based on installation attributes and method's attributes
        /// </summary>
        protected bool ShouldExecuteSchemaGenerationMethod(SchemaGenerationMethod schemaGenMethod, ISchemaGenerationAttributes schemaAttributes)
        {
            // A method runs only when its event matches the requested one and its IsUpgrade equals
            // the requested IsUpgrade. For example, a method marked PostSchemaGeneration with
            // IsUpgrade false runs for a post-generation, non-upgrade request, but is skipped when
            // the request has IsUpgrade true.
            bool ret = schemaGenMethod != null;

            if (ret)
            {
                if (schemaAttributes.SchemaGenerationEvent != schemaGenMethod.SchemaGenerationEvent)
                {
                    ret = false;
                }
                else if (schemaAttributes.IsUpgrade)
                {
                    if (! schemaGenMethod.IsUpgrade)
                    {
                        ret = false;
                    }
                }
                else
                {
                    if (schemaGenMethod.IsUpgrade)
                    {
                        ret = false;
                    }
                }
            }

            return ret;
        }

        public SchemaGenerationMethod GetSchemaGenerationMethodAttribute(object[] attributes)
        {
            SchemaGenerationMethod schemaGenMethod = null;

            // Only the first SchemaGenerationMethod is used. With none present the result is null,
            // and ShouldExecuteSchemaGenerationMethod then rejects the method.
            foreach (Attribute attribute in attributes)
            {
                if (attribute is SchemaGenerationMethod)
                {
                    schemaGenMethod = (SchemaGenerationMethod)attribute;
                    break;
                }
            }

            return schemaGenMethod;
        }
        
        public virtual void InitializeDomain()
        {
            // The flag is cleared first, so a failed run leaves it false even if an earlier run
            // succeeded.
            isApplicationInitialized = false;

            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, (session) =>
                {
                    List<System.Reflection.MethodInfo> methods = GetAllEntityMethods(typeof(ApplicationInitializationMethod));

                    foreach (System.Reflection.MethodInfo method in methods)
                    {
                        log.Debug("Invoking ApplicationInitializationMethod: " + method.Name);
                        // Each initialization method must take exactly one parameter that accepts
                        // the session. A different signature makes Invoke throw.
                        method.Invoke(null, new object[] { session });
                    }
                });

                isApplicationInitialized = true;
            }
            catch (Exception ex)
            {
                log.Fatal("Failed to initialize application", ex);
                throw ex.GetBaseException();
            }
        }

        protected List<System.Reflection.MethodInfo> GetAllEntityMethods(Type attributeType)
        {
            List<System.Reflection.MethodInfo> methods = new List<System.Reflection.MethodInfo>();

            List<System.Reflection.Assembly> entityAssemblies = new List<System.Reflection.Assembly>();

            System.Reflection.Assembly[] allAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            foreach (System.Reflection.Assembly assembly in allAssemblies)
            {
                try
                {
                    // An assembly whose attributes can't be read is skipped. The debugger break
                    // only happens when a debugger is attached.
                    foreach (object attribute in assembly.GetCustomAttributes(true))
                    {
                        if (attribute is EntityAssembly)
                        {
                            entityAssemblies.Add(assembly);
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    
                    if (System.Diagnostics.Debugger.IsAttached)
                        System.Diagnostics.Debugger.Break();
                }
            }

            List<OrderStructure> orderedMethods = new List<OrderStructure>();

            foreach (System.Reflection.Assembly assembly in entityAssemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    foreach (System.Reflection.MethodInfo mi in type.GetMethods(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                    {
                        foreach (object attribute in mi.GetCustomAttributes(true))
                        {
                            // The type must match exactly, so subclasses of the requested
                            // attribute type are not picked up.
                            if (attribute.GetType() == attributeType)
                            {
                                int order = 0;

                                // Only attributes that implement ISchemaGenerationAttributes carry
                                // an order. All others sort as 0.
                                ISchemaGenerationAttributes sgAttribute = attribute as ISchemaGenerationAttributes;

                                if (sgAttribute != null)
                                {
                                    order = sgAttribute.Order;
                                }
                                
                                orderedMethods.Add(new OrderStructure { Order = order, Method = mi });
                            }
                        }
                    }
                }
            }
            // OrderBy is a stable sort, so methods with equal order keep their discovery order.
            // For example, orders 5, 0, 5 come out as 0, 5, 5.
            orderedMethods = orderedMethods.OrderBy(item => item.Order).ToList();

            foreach (OrderStructure os in orderedMethods)
            {
                methods.Add(os.Method);
            }

            return methods;
        }

        /// <summary>
        /// Pairs each found method with its sort key so the methods can be ordered before they are
        /// returned.
        /// </summary>
        private class OrderStructure
        {
            public int Order {get; set;}
            public System.Reflection.MethodInfo Method { get; set; }
        }
    }
}
