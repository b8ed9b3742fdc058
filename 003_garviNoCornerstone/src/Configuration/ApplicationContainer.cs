using System;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Log4NetWrapper;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Configuration
{
	/// <summary>
	/// This class is the container/cache for all registered singleton objects.
	/// This class is a singleton class.
	/// </summary>
	public class ApplicationContainer : IApplicationContainer
	{
		/// <summary>
		/// Created by the static constructor, so every reader sees the same container and its
		/// configuration methods have already run.
		/// </summary>
		private static ApplicationContainer instance;
		private static ILog log;
		private static string configurationPath;

		private Dictionary<Type, Type> singletonTypes = new Dictionary<Type, Type>();
		private Dictionary<Type, object> singletonInstances = new Dictionary<Type, object>();
		private Dictionary<Type, Type> normalTypes = new Dictionary<Type, Type>();
		private object lockObject = new object();

		/// <summary>
		/// Protected constructor to disallow instantiation
		/// </summary>
		protected ApplicationContainer()
		{
		}

		/// <summary>
		/// Runs the configuration methods once, the first time the type is touched. A failure is
		/// logged and rethrown, so the type cannot be used after that.
		/// </summary>
		static ApplicationContainer()
		{
			try
			{
				ApplicationContainer.configurationPath = String.Empty;
				ApplicationContainer.log = new LogManagerWrapper().GetLogger(typeof(ApplicationContainer));
				if (ApplicationContainer.log != null)
				{
					ApplicationContainer.log.SetLogLevel((int)Log_Level.Debug);
				}
				if (ApplicationContainer.log != null)
				{
					ApplicationContainer.log.Debug("Initializing ApplicationContainer...");
				}

				ApplicationContainer.instance = new ApplicationContainer();
				// Reconfigure logs and swallows its own failures, so the catch below sees only
				// errors from building the logger or the instance.
				ApplicationContainer.instance.Reconfigure();

				if (ApplicationContainer.log != null)
				{
					ApplicationContainer.log.Debug("ApplicationContainer initialized successfully");
				}
			}
			catch (Exception ex)
			{
				if (ApplicationContainer.log != null)
				{
					ApplicationContainer.log.Fatal("Error while creating ApplicationContainer", ex);
				}
				throw;
			}
		}

		/// <summary>
		/// Gets the current instance of the object 
		/// </summary>
		/// <value>The instance.</value>
		public static ApplicationContainer Instance
		{
			get { return ApplicationContainer.instance; }
		}

		/// <summary>
		/// Gets or sets the configuration path Property.
		/// </summary>
		public static String ConfigurationPath
		{
			get { return configurationPath; }
			set
			{
				if (ApplicationContainer.log != null)
				{
					ApplicationContainer.log.Debug("Setting ConfigurationPath to '" + value + "'");
				}
				ApplicationContainer.configurationPath = value;
			}
		}

		public bool IsClient { get; set; }

		/// <summary>
		/// Clear all configured types
		/// </summary>
		public void TearDown()
		{
			singletonInstances.Clear();
			normalTypes.Clear();
			singletonTypes.Clear();
		}

		/// <summary>
		/// Reconfigure the application container
		/// </summary>
		public void Reconfigure(Assembly configurationAssembly = null)
		{
			try
			{
				// Drops the cached singletons but keeps the type maps, so entries from an earlier
				// run stay unless a configuration method overwrites them.
				singletonInstances = new Dictionary<Type, object>();
				CallAllConfigurations(configurationAssembly);
			}
			catch (Exception ex)
			{
				if (log != null)
					log.Fatal("Failed to configure the application container", ex);
			}
		}

		/// <summary>
		/// Call all configuration methods
		/// </summary>
		private void CallAllConfigurations(Assembly configurationAssembly = null)
		{
			try
			{
				// do all the configuring
				List<MethodInfo> configMethods = GetAllConfigurationMethods(configurationAssembly);
				foreach (MethodInfo mi in configMethods)
				{
					log.Debug(String.Format("Invoking configuration method on {0}...", mi.ReflectedType));
					// Configuration methods are static and take no arguments. Their order follows
					// the loaded assemblies and their types, and it is not sorted.
					mi.Invoke(null, new object[0]);
					log.Debug("Invoked successfully");
				}
			}
			catch (Exception ex)
			{
				if (Debugger.IsAttached)
					Debugger.Break();
				log.Fatal("Failed to configure the application", ex);

				Exception innerException = ex.GetBaseException();
				if (innerException != null && innerException != ex)
				{
					log.Fatal("Base exception for failure to configure application:", innerException);
				}

				// Rethrows the innermost exception, so the original stack trace and any outer
				// reflection wrapper are lost to the caller.
				throw ex.GetBaseException();
			}
		}

		/// <summary>
		/// Retrieve all the methods configured in the application by static methods with specific names.
		/// </summary>
		/// <returns>
		/// Methods into a list
		/// </returns>
		protected virtual List<MethodInfo> GetAllConfigurationMethods(Assembly configurationAssembly = null)
		{
			List<MethodInfo> methodCollection = new List<MethodInfo>();

			//for now we are going to include all loaded assemblies in the current appdomain
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

			// search each assembly in this appdomain
			foreach (Assembly assembly in assemblies)
			{
				// With no assembly given, every loaded assembly is searched. Assemblies loaded
				// after this call are not seen until the next Reconfigure.
				if (configurationAssembly == null || assembly == configurationAssembly)
				{
					try
					{
						object[] diConfigAtts = assembly.GetCustomAttributes(typeof(DependencyInjectionConfigurationAssembly), false);
						// Only assemblies marked with DependencyInjectionConfigurationAssembly are
						// scanned, which keeps type loading off unrelated assemblies.
						if (diConfigAtts != null && diConfigAtts.Length > 0)
						{
							try
							{
								//iterate over the types in the assemblies
								Type[] types = assembly.GetTypes();
								foreach (Type type in types)
								{
									try
									{
										//iterate over the static methods in the type looking for the ones with the right name and param definition and type

										// Search for both AddConfiguration... and AddTypeRegisters... in order to maintain some backwards-compatibility
										foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public))
										{
											try
											{
												if (method.Name == "AddConfigurationToApplicationContainer" || method.Name == "AddTypeRegistrationsToApplicationContainer")
												{
													// The name match is the only check, so a public
													// static method with either name but with parameters
													// fails later when it is invoked.
													methodCollection.Add(method);
												}
											}
											catch (Exception ex)
											{
												// Failures while scanning are written to the console
												// and the scan moves on, so one bad assembly or type
												// does not stop configuration.
												Console.Out.WriteLine("Failed to search for configuration on method " + method + " due to: " + ex);
												Console.Out.WriteLine("Failed to search for configuration on method " + method + " due to: " + ex.GetBaseException());
											}
										}
									}
									catch (Exception ex)
									{
										Console.Out.WriteLine("Failed to search for configuration methods on type " + type + " due to: " + ex);
										Console.Out.WriteLine("Failed to search for configuration methods on type " + type + " due to: " + ex.GetBaseException());
									}
								}
							}
							catch (Exception ex)
							{
								Console.Out.WriteLine("Failed to get types in assembly " + assembly + " due to: " + ex.ToString());
								Console.Out.WriteLine("Failed to get types in assembly " + assembly + " due to: " + ex.GetBaseException().ToString());
							}
						}
					}
					catch (Exception ex)
					{
						Console.Out.WriteLine("Failed to search for configuration attributes in assembly " + assembly + " due to: " + ex.ToString());
						Console.Out.WriteLine("Failed to search for configuration attributes in assembly " + assembly + " due to: " + ex.GetBaseException().ToString());
					}
				}
			}

			return methodCollection;
		}

		/// <summary>
		/// Runs the callback while holding the lock. Returning false stops the walk, and the
		/// callback must not call back into the container.
		/// </summary>
		public void EnumerateSingletonInstances(Predicate<KeyValuePair<Type, object>> fnEnum)
		{
			lock (lockObject)
			{
				foreach (KeyValuePair<Type, object> kvp in singletonInstances)
				{
					if (!fnEnum(kvp))
						break;
				}
			}
		}

		/// <summary>
		/// Reads the map without taking the lock.
		/// </summary>
		public bool IsSingletonMapped<T>()
		{
			return singletonTypes.ContainsKey(typeof(T));
		}

		/// <summary>
		/// Resolves the instance of the desired, registered type.
		/// </summary>
		/// <typeparam name="T">The type to resolve</typeparam>
		/// <returns></returns>
		public T ResolveConcrete<T>()
		{
			// Singleton registrations are checked before normal ones, so a type mapped both ways
			// always resolves as a singleton.
			T type = default(T);

			try
			{
				lock (lockObject)
				{
					if (this.singletonTypes.ContainsKey(typeof(T)))
					{
						Type specificType = this.singletonTypes[typeof(T)];

						if (this.singletonInstances.ContainsKey(typeof(T)))
						{
							type = (T)this.singletonInstances[typeof(T)];
						}
						else
						{
							// The mapped type needs a public parameterless constructor. Without
							// one, GetConstructor returns null and the Invoke call fails.
							ConstructorInfo constructorInfo = specificType.GetConstructor(Type.EmptyTypes);
							type = (T)constructorInfo.Invoke(new object[] { });
							// The instance is cached before Initialize runs. If Initialize throws,
							// the half-initialized instance stays cached for later calls.
							this.singletonInstances[typeof(T)] = type;

							if (type is IInitializable)
								(type as IInitializable).Initialize();
						}
					}
					else
					{
						if (!this.normalTypes.ContainsKey(typeof(T)))
						{
							if (Debugger.IsAttached)
							{
								Console.Out.WriteLine("The general type [" + typeof(T) + "] has not been mapped and therefore can't be resolved requested from " + Environment.StackTrace);
								Debugger.Break();
							}
							throw new ArgumentException("The general type [" + typeof(T) + "] has not been mapped and therefore can't be resolved requested from " + Environment.StackTrace);
						}

						Type specificType = this.normalTypes[typeof(T)];
						// Normal types are built fresh on every call and never have Initialize
						// called on them.
						type = (T)specificType.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
					}
				}
			}
			catch (Exception ex)
			{
				if (log != null)
					log.Fatal("Failed to resolve object of requested type [" + typeof(T) + "]", ex.GetBaseException());
				throw;
			}

			return type;
		}

		public void RegisterTypeAsSingleton(Type generalType, Type specificType)
		{
			lock (lockObject)
			{
				if (!generalType.IsAssignableFrom(specificType))
				{
					throw new ArgumentException("A type of [" + generalType + "] can't be mapped to a [" + specificType + "]");
				}

				// if the singleton instance doesn't exist (ie, this registration is new) or
				// if the singleton instance is a different type then remap the singleton
				if (!this.singletonInstances.ContainsKey(generalType) || this.singletonInstances[generalType].GetType() != specificType)
				{
					this.singletonTypes[generalType] = specificType;

					if (this.singletonInstances.ContainsKey(generalType))
					{
						this.singletonInstances.Remove(generalType);
					}
				}
			}
		}

		public void RegisterInstanceAsSingleton<T>(T instance)
		{
			lock (lockObject)
			{
				// instance must not be null, because GetType on a null reference throws.
				if (!typeof(T).IsAssignableFrom(instance.GetType()))
				{
					throw new ArgumentException("A type of [" + typeof(T) + "] can't be mapped to a [" + instance.GetType() + "]");
				}

				this.singletonTypes[typeof(T)] = instance.GetType();
				this.singletonInstances[typeof(T)] = instance;
			}
		}

		public void RegisterTypeAsSingleton(Type specificType)
		{
			lock (lockObject)
			{
				// Maps the concrete type to itself, so it can only be resolved by its own type.
				this.singletonTypes[specificType] = specificType;

				// if the singleton instance doesn't exist (ie, this registration is new) or
				// if the singleton instance is a different type then remap the singleton
				if (!this.singletonInstances.ContainsKey(specificType) || this.singletonInstances[specificType].GetType() != specificType)
				{
					this.singletonTypes[specificType] = specificType;

					if (this.singletonInstances.ContainsKey(specificType))
					{
						this.singletonInstances.Remove(specificType);
					}
				}
			}
		}

		public void RegisterTypeAsNormalInstance(Type generalType, Type specificType)
		{
			lock (lockObject)
			{
				if (!generalType.IsAssignableFrom(specificType))
				{
					throw new ArgumentException("A type of [" + generalType + "] can't be mapped to a [" + specificType + "]");
				}
				this.normalTypes[generalType] = specificType;
			}
		}
	}
}
