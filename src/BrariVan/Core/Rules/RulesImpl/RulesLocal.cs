/*
 * Serves rules operations in-process. Each policy operation follows one pattern: it starts a
 * trace, calls the optional observer's Pre hook, delegates to the interceptor, calls the Post hook
 * and ends the trace. OnInit must run before any operation, because it builds the interceptor
 * chain. That chain is a RulesImpl obtained through a creation strategy chosen from configuration,
 * wrapped in RulesSecure and attached to an interceptor supplied by InterceptorHelper. The
 * strategy, implementation class name and instance information are static, so every RulesLocal in
 * the process shares them, and ObjectLock guards their one-time setup and the lifetime calls.
 */
using System;
using System.Diagnostics;

using BrariVan.Utility.Common;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common.Logging;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.BOM.Rules;

using Stopwatch = BrariVan.Utility.Common.Stopwatch;

namespace BrariVan.Core.Rules.RulesImpl
{
   [DebuggerNonUserCode()]
   public sealed class RulesLocal : Rules
   {
      #region Class Constructors

      public RulesLocal()
      { }
            

      /// <summary>
      /// Runs only when Dispose was never called, since Dispose suppresses finalization; it goes
      /// through the same _disposed guard.
      /// </summary>
      ~RulesLocal()
      {
         Dispose(false);
      }

      #endregion

      #region Private Member Variables

      /// <summary>
      /// Static, so one lock is shared by every RulesLocal instance: strategy setup, singleton
      /// reinit, OnRegister, OnDispose and OnRelease are serialized across the process.
      /// </summary>
      private static object ObjectLock = new Object();

      private bool _disposed = false;

      /// <summary>
      /// Stored by OnInit and passed to the interceptor and the wrapped instance's OnInit; OnReinit
      /// reuses it to reinitialize the singleton.
      /// </summary>
      private SecurityCredentials _credentials = null;
      /// <summary>
      /// Read from the deployment spec on the first successful initialization and reused by every
      /// later GetInstance call from any instance.
      /// </summary>
      private static string ImplementationClassName = null;
      private static InstanceInformation InstanceInfo = null;

      // Used to create the actual instance of the encapsulated RulesImpl class
      private static IInstanceCreationStrategy CreationStrategy = null;
      /// <summary>
      /// Set true only after the strategy exists and, for a singleton, after the shared instance
      /// has been initialized, so threads waiting on ObjectLock never see a half-built setup.
      /// </summary>
      private static bool IsCreationStrategyInitialized = false;

      // The interceptor instance.
      private RulesInterceptor _interceptor = null;

      /// <summary>
      /// Optional; every operation checks for null before calling a hook, so leaving it unset
      /// simply skips the Pre and Post callbacks.
      /// </summary>
      private AbstractRulesObserver _observer = null;

      // Used for debuging and logging purposes
      private static bool _logOnDisposeError = true;
      /// <summary>
      /// Both flags are static and throttle the warning: after one failed dispose or release, later
      /// failures stay silent until a call succeeds and resets the flag to true.
      /// </summary>
      private static bool _logOnReleaseError = true;

      #endregion

      #region Private Properties

      private string _implementationAssemblyVersion = null;

      /// <summary>
      /// Computed once per RulesLocal instance on first read and cached in the backing field; a
      /// null cache triggers the lookup again.
      /// </summary>
      private string ImplementationAssemblyVersion
      {
         get
         {
            if (_implementationAssemblyVersion == null)
            {
               _implementationAssemblyVersion = SystemUtility.GetAssemblyVersionAsString(this);
            }

            return _implementationAssemblyVersion;
         }
      }

      #endregion Private Properties

      #region Public Properties

      public override AbstractRulesObserver Observer
      {
         get
         {
            return _observer;
         }
         set
         {
            _observer = value;
         }
      }

      /// <summary>
      /// Reports the local machine name; the setter discards assignments, so the value cannot be
      /// overridden.
      /// </summary>
      public override string Host
      {
         get
         {
            return Environment.MachineName;
         }
         set
         {
            // For local invocations, host is meaningless and will not be set
         }
      }

      /// <summary>
      /// Always returns -1 to signal that no network port is involved; assignments are ignored.
      /// </summary>
      public override int Port
      {
         get
         {
            return -1;
         }
         set
         {
            // For local invocations, port is meaningless and will not be set
         }
      }

      #endregion Public Properties

      #region Public Methods

      /// <summary>
      /// InstanceInfo is static, so the first caller from any instance builds it with whatever
      /// ImplementationClassName holds at that moment, and every later call returns that same
      /// object.
      /// </summary>
      public override InstanceInformation GetInstanceInformation()
      {
         if (InstanceInfo == null)
         {
            InstanceInfo = new InstanceInformation("N/A", "Rules", "Component",
                                                 "N/A", "localhost", "N/A", "N/A",
                                                 ImplementationClassName, ComponentInstanceType.Local.ToString(),
                                                 this.ImplementationAssemblyVersion);
         }

         return InstanceInfo;
      }

      /// <summary>
      /// The policy is looked up by context and id. Any BaseException propagates unchanged, and any
      /// other exception, including a NullReferenceException when _interceptor is null before
      /// OnInit or after OnDispose, is wrapped in a RulesException.
      /// </summary>
      public override ExecutionResult ExecutePolicy(string context, int policyId, RuleArgs ruleArgs)
      {
         ExecutionResult result;
         try
         {
            Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
            if (_observer != null)
            {
               _observer.PreExecutePolicy(context, policyId, ruleArgs);
            }

            result = _interceptor.ExecutePolicy(context, policyId, ruleArgs);

            if (_observer != null)
            {
               _observer.PostExecutePolicy(context, policyId, ruleArgs);
            }

            // Reached only on success; when an exception is thrown, the trace is started but never
            // closed.
            Log.TraceOut(ServiceLoggingCategory, stopwatch);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new RulesException(e);
         }

         return result;
      }

      /// <summary>
      /// Same flow as the context and id overload, but the caller supplies the policy object
      /// directly.
      /// </summary>
      public override ExecutionResult ExecutePolicy(RulesPolicy policy, RuleArgs ruleArgs)
      {
         ExecutionResult result;
         try
         {
            Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
            if (_observer != null)
            {
               _observer.PreExecutePolicy(policy, ruleArgs);
            }

            result = _interceptor.ExecutePolicy(policy, ruleArgs);

            if (_observer != null)
            {
               _observer.PostExecutePolicy(policy, ruleArgs);
            }

            Log.TraceOut(ServiceLoggingCategory, stopwatch);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new RulesException(e);
         }

         return result;
      }

      /// <summary>
      /// The policy is selected by the query within the context rather than by id; the wrapping
      /// rules are the same.
      /// </summary>
      public override ExecutionResult ExecutePolicy(string context, RuleArgs ruleArgs, PolicyQuery policyQuery)
      {
         ExecutionResult result;
         try
         {
            Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
            if (_observer != null)
            {
               _observer.PreExecutePolicy(context, ruleArgs, policyQuery);
            }

            result = _interceptor.ExecutePolicy(context, ruleArgs, policyQuery);

            if (_observer != null)
            {
               _observer.PostExecutePolicy(context, ruleArgs, policyQuery);
            }

            Log.TraceOut(ServiceLoggingCategory, stopwatch);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new RulesException(e);
         }

         return result;
      }

      /// <summary>
      /// The observer hooks get the same session, context and query as the interceptor, but not the
      /// returned collection.
      /// </summary>
      public override RulesPolicyCollection FindPolicies(DBSession dbSession, string context, PolicyQuery policyQuery)
      {
         RulesPolicyCollection resultPolicies;
         try
         {
            Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
            if (_observer != null)
            {
               _observer.PreFindPolicies(dbSession, context, policyQuery);
            }

            resultPolicies = _interceptor.FindPolicies(dbSession, context, policyQuery);

            if (_observer != null)
            {
               _observer.PostFindPolicies(dbSession, context, policyQuery);
            }

            Log.TraceOut(ServiceLoggingCategory, stopwatch);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new RulesException(e);
         }

         return resultPolicies;
      }

      /// <summary>
      /// The out parameter is first assigned by the observer's Pre hook, then overwritten by the
      /// interceptor. The Post hook receives it by ref and may replace the policy returned to the
      /// caller.
      /// </summary>
      public override bool TryGetPolicy(DBSession dbSession, string context, PolicyQuery policyQuery, out RulesPolicy resultPolicy)
      {
         bool resultIsFound;
         try
         {
            Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
            if (_observer != null)
            {
               _observer.PreTryGetPolicy(dbSession, context, policyQuery, out resultPolicy);
            }

            resultIsFound = _interceptor.TryGetPolicy(dbSession, context, policyQuery, out resultPolicy);

            if (_observer != null)
            {
               _observer.PostTryGetPolicy(dbSession, context, policyQuery, ref resultPolicy);
            }

            Log.TraceOut(ServiceLoggingCategory, stopwatch);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new RulesException(e);
         }

         return resultIsFound;
      }

      /// <summary>
      /// No result value; observer hooks bracket the interceptor call and failures are wrapped as
      /// elsewhere.
      /// </summary>
      public override void PersistPolicy(DBSession dbSession, RulesPolicy policy)
      {
         try
         {
            Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
            if (_observer != null)
            {
               _observer.PrePersistPolicy(dbSession, policy);
            }

            _interceptor.PersistPolicy(dbSession, policy);

            if (_observer != null)
            {
               _observer.PostPersistPolicy(dbSession, policy);
            }

            Log.TraceOut(ServiceLoggingCategory, stopwatch);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new RulesException(e);
         }

      }

      /// <summary>
      /// Delete follows the same bracketed delegation as persist.
      /// </summary>
      public override void DeletePolicy(DBSession dbSession, RulesPolicy policy)
      {
         try
         {
            Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
            if (_observer != null)
            {
               _observer.PreDeletePolicy(dbSession, policy);
            }

            _interceptor.DeletePolicy(dbSession, policy);

            if (_observer != null)
            {
               _observer.PostDeletePolicy(dbSession, policy);
            }

            Log.TraceOut(ServiceLoggingCategory, stopwatch);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new RulesException(e);
         }
      }

      /// <summary>
      /// The Post hook receives the input policy, not the resultPolicy returned by the interceptor.
      /// </summary>
      public override RulesPolicy CreatePolicy(DBSession dbSession, RulesPolicy policy)
      {
         RulesPolicy resultPolicy;
         try
         {
            Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
            if (_observer != null)
            {
               _observer.PreCreatePolicy(dbSession, policy);
            }

            resultPolicy = _interceptor.CreatePolicy(dbSession, policy);

            if (_observer != null)
            {
               _observer.PostCreatePolicy(dbSession, policy);
            }

            Log.TraceOut(ServiceLoggingCategory, stopwatch);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new RulesException(e);
         }
         return resultPolicy;
      }


      /// <summary>
      /// As in TryGetPolicy, the Pre hook assigns duplicatePolicy first, the interceptor overwrites
      /// it, and the Post hook can replace it by ref before the boolean is returned.
      /// </summary>
      public override bool IsDuplicatePolicyCriteria(DBSession dbSession, RulesPolicy policy, out RulesPolicy duplicatePolicy)
      {
         bool result;
         try
         {
            Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
            if (_observer != null)
            {
               _observer.PreIsDuplicatePolicyCriteria(dbSession, policy, out duplicatePolicy);
            }

            result = _interceptor.IsDuplicatePolicyCriteria(dbSession, policy, out duplicatePolicy);

            if (_observer != null)
            {
               _observer.PostIsDuplicatePolicyCriteria(dbSession, policy, ref duplicatePolicy);
            }

            Log.TraceOut(ServiceLoggingCategory, stopwatch);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new RulesException(e);
         }

         return result;
      }

      /// <summary>
      /// Returns the interceptor's answer unchanged; the observer only sees the inputs.
      /// </summary>
      public override bool IsDuplicatePolicyName(DBSession dbSession, RulesPolicy policy)
      {
         bool result;
         try
         {
            Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
            if (_observer != null)
            {
               _observer.PreIsDuplicatePolicyName(dbSession, policy);
            }

            result = _interceptor.IsDuplicatePolicyName(dbSession, policy);

            if (_observer != null)
            {
               _observer.PostIsDuplicatePolicyName(dbSession, policy);
            }

            Log.TraceOut(ServiceLoggingCategory, stopwatch);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new RulesException(e);
         }
         
         return result;
      }

      /// <summary>
      /// The check is scoped to one context; the session and context go unchanged to the observer
      /// hooks and the interceptor.
      /// </summary>
      public override bool HavePoliciesBeenCreated(DBSession dbSession, string context)
      {
         bool result;
         try
         {
            Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
            if (_observer != null)
            {
               _observer.PreHavePoliciesBeenCreated(dbSession, context);
            }

            result = _interceptor.HavePoliciesBeenCreated(dbSession, context);

            if (_observer != null)
            {
               _observer.PostHavePoliciesBeenCreated(dbSession, context);
            }

            Log.TraceOut(ServiceLoggingCategory, stopwatch);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new RulesException(e);
         }

         return result;
      }

      /// <summary>
      /// Passes the context through the same hook pattern; nothing is returned.
      /// </summary>
      public override void ForcePolicyCacheStaleCheck(string context)
      {
         try
         {
            Stopwatch stopwatch = Log.TraceIn(ServiceLoggingCategory);
            if (_observer != null)
            {
               _observer.PreForcePolicyCacheStaleCheck(context);
            }

            _interceptor.ForcePolicyCacheStaleCheck(context);

            if (_observer != null)
            {
               _observer.PostForcePolicyCacheStaleCheck(context);
            }

            Log.TraceOut(ServiceLoggingCategory, stopwatch);
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new RulesException(e);
         }
      }


      /// <summary>
      /// Finalization is suppressed after the guarded dispose runs, so the finalizer will not call
      /// OnDispose a second time.
      /// </summary>
      public override void Dispose()
      {
         Dispose(true);

         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// The _disposed guard makes this path call OnDispose at most once per instance; a direct
      /// call to OnDispose bypasses the guard.
      /// </summary>
      private void Dispose(bool disposeManagedResources)
      {
         if (!_disposed)
         {
            OnDispose();

            _disposed = true;
         }
      }

      #endregion

      #region Lifetime Methods

      public override void OnInit(object initData)
      {
         // The cast sits outside the try, so a non-SecurityCredentials argument throws
         // InvalidCastException unwrapped; a null argument passes the cast and is stored as null.
         _credentials = (SecurityCredentials)initData;

         try
         {
            InitializeInterceptorInstance();
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            // Non-framework failures during setup are tagged as component initialization errors
            // for RulesLocal.
            throw new RulesException(e, ErrorCode.ComponentInitializationError, "RulesLocal");
         }
      }

      /// <summary>
      /// Acts only when a singleton strategy is already in place, reinitializing the shared
      /// instance under the lock with the credentials from OnInit; for other strategies, or before
      /// initialization, nothing happens. The interceptor is not touched.
      /// </summary>
      public override void OnReinit(object initData)
      {
         RulesImpl wrappedInstance;
         if (IsCreationStrategyInitialized && CreationStrategy is SingletonInstanceCreationStrategy)
         {
            lock (ObjectLock)
            {
                wrappedInstance = (RulesImpl)CreationStrategy.GetInstance(ImplementationClassName);
                wrappedInstance.OnReinit(_credentials);
            }
         }
      }

      /// <summary>
      /// The order is fixed: the implementation instance must exist before RulesSecure wraps it,
      /// and the interceptor is initialized with the credentials before its SecureDelegator is
      /// assigned.
      /// </summary>
      private void InitializeInterceptorInstance()
      {
         // Object of type object derived from RulesImpl
         RulesImpl wrappedInstance = GetImplementationInstance();

         // Secure (Security Chokepoint) methods delegator
         IRulesSecureDelegator secureDelegator = new RulesSecure(wrappedInstance);

         // Create a class derived from Interceptor. It will be set underneath to an object of the actual interceptor, if any.
         _interceptor = InterceptorHelper.GetInterceptorInstance();

         // Call OnInit on the Interceptor. It will forward the call to the wrappedInstance.
         _interceptor.OnInit(_credentials);

         // Set the ...SecureDelegator in the interceptor to the Security Chokepoint wrapper
         _interceptor.SecureDelegator = secureDelegator;
      }

      /// <summary>
      /// Uses double-checked locking so only the first caller reads configuration and builds the
      /// static strategy. The first caller also initializes the shared singleton; later callers
      /// just fetch an instance from the strategy.
      /// </summary>
      private RulesImpl GetImplementationInstance()
      {
         RulesImpl wrappedInstance = null;
         // Only read inside the one-time setup branch; on every other call it stays None and is
         // not used.
         InstanceCreationStrategyType InstanceCreationStrategy = InstanceCreationStrategyType.None;

         if (!IsCreationStrategyInitialized)
         {
            lock (ObjectLock)
            {
               if (!IsCreationStrategyInitialized)
               {
                  // Get implementation
                  ImplementationClassName = ConfigurationManager.DeploymentSpec.ImplementationClass;
                  InstanceCreationStrategy = ConfigurationManager.DeploymentSpec.InstanceCreationStrategy;

                  ConfigurationSection configurationSection = RampComponentConfiguration.GetComponentFrameworkConfigurationSection();

                  // The parameter name is the enum member's name plus a fixed suffix, so a member
                  // named X is looked up as XInstanceCreationStrategy in the component framework
                  // section.
                  string instanceCreationStrategyParameterName =
                     Enum.GetName(typeof(InstanceCreationStrategyType), InstanceCreationStrategy) + "InstanceCreationStrategy";

                  string instanceCreationStrategyClass =
                     configurationSection.GetParameter(instanceCreationStrategyParameterName).GetAttribute("Class").Value;

                  // Type.GetType returns null for an unresolvable name, and
                  // Activator.CreateInstance then throws; OnInit wraps that as an initialization
                  // error and the flag stays false, so the next caller retries.
                  Type instanceCreationStrategyType = Type.GetType(instanceCreationStrategyClass);
                  CreationStrategy = (IInstanceCreationStrategy)Activator.CreateInstance(instanceCreationStrategyType);

                  Log.Debug(ServiceLoggingCategory, "Using " + CreationStrategy + " to obtain instance of RulesImpl");
               }

               // Checked inside the lock before the flag is set, so a missing strategy never
               // becomes the shared state.
               if (CreationStrategy == null)
               {
                  throw new RulesException(ErrorCode.ComponentInitializationError, "Rules Strategy");
               }

               // For singleton implementations explicitly initialize the object instance here
               if (CreationStrategy is SingletonInstanceCreationStrategy)
               {
                  // Only the thread that wins the lock creates and initializes the singleton here;
                  // wrappedInstance stays null for every other path, which sends them to the fetch
                  // below.
                  wrappedInstance = (RulesImpl)CreationStrategy.GetInstance(ImplementationClassName);
                  wrappedInstance.OnInit(_credentials);
               }

               IsCreationStrategyInitialized = true;
            }
         }

         // Later callers with a singleton get the already-initialized shared instance. Each call
         // with AlwaysCreate gets a fresh object, initialized here with this wrapper's
         // credentials. Any other strategy type gets no OnInit call at this point.
         if (wrappedInstance == null)
         {
            wrappedInstance = (RulesImpl)CreationStrategy.GetInstance(ImplementationClassName);
            
            // For non-singleton implementations lazily initialize the object instance during here
            if (CreationStrategy is AlwaysCreateInstanceCreationStrategy)
            {
               wrappedInstance.OnInit(_credentials);
            }
         }

         // Read from configuration again on every call rather than from the cached strategy, and
         // stamped on every returned instance.
         wrappedInstance.CreationStrategyType = ConfigurationManager.DeploymentSpec.InstanceCreationStrategy;

         return wrappedInstance;
      }

      /// <summary>
      /// Runs under the process-wide lock, so registrations from different RulesLocal instances
      /// never overlap; failures are wrapped like the policy operations.
      /// </summary>
      public override void OnRegister()
      {
         try
         {
            lock (ObjectLock)
            {
               _interceptor.OnRegister();
            }
         }
         catch (BaseException)
         {
            throw;
         }
         catch (Exception e)
         {
            throw new RulesException(e);
         }
      }

      /// <summary>
      /// Any exception from the interceptor is swallowed and at most one warning is logged. The
      /// finally block always drops the interceptor and observer, so later operations on this
      /// instance throw a wrapped exception. The static strategy and shared instance are left in
      /// place.
      /// </summary>
      public override void OnDispose()
      {
         try
         {
            lock (ObjectLock)
            {
               if (_interceptor != null)
               {
                  _interceptor.OnDispose();
               }

               _logOnDisposeError = true;
            }
         }
         catch (Exception e)
         {
            if (_logOnDisposeError)
            {
               Log.Warn(ServiceLoggingCategory, "Problems disposing Local Wrapper. Details: " + e.Message);
               _logOnDisposeError = false;
            }
         }
         finally
         {
            _interceptor = null;
            _observer = null;
         }
      }

      /// <summary>
      /// Unlike OnDispose, the interceptor and observer are kept, so the wrapper can still be used
      /// after a release, whether it succeeds or fails.
      /// </summary>
      public override void OnRelease()
      {
         try
         {
            lock (ObjectLock)
            {
               if (_interceptor != null)
               {
                  _interceptor.OnRelease();
               }

               _logOnReleaseError = true;
            }
         }
         catch (Exception e)
         {
            if (_logOnReleaseError)
            {
               Log.Warn(ServiceLoggingCategory, "Problems releasing Local Wrapper. Details: " + e.Message);
               _logOnReleaseError = false;
            }
         }
      }

      #endregion
   }

   /// <summary>
   /// Resolves the configured interceptor type once per process and hands out a new interceptor on
   /// each request.
   /// </summary>
   [DebuggerNonUserCode]
   internal static class InterceptorHelper
   {
        #region Private Properties

      private static object _interceptorCreationLock = new Object();
      /// <summary>
      /// Stays null when no interceptor class is configured, which selects the default
      /// RulesInterceptor.
      /// </summary>
      static private Type _interceptorClassReflectedType;
      /// <summary>
      /// Becomes true only after resolution succeeds; a failed lookup leaves it false, so the next
      /// caller reads the configuration again.
      /// </summary>
      private static bool _interceptorClassInitialized;

      #endregion

        #region Private Methods

      public static RulesInterceptor GetInterceptorInstance()
      {
          RulesInterceptor interceptor = null;
          string interceptorClassName;

          if (!_interceptorClassInitialized)
          {
              lock (_interceptorCreationLock)
              {
                  if (!_interceptorClassInitialized)
                  {
                      try
                      {
                          interceptorClassName
                             = Rules.ConfigurationManager.DeploymentSpec.InterceptorClass;

                          // An empty or null class name leaves the reflected type null, so the
                          // default interceptor is used.
                          if (ValueUtility.IsNotEmptyOrNullString(interceptorClassName))
                          {
                              // Parameter exists
                              _interceptorClassReflectedType = Type.GetType(interceptorClassName);

                              // Type.GetType returns null rather than throwing when a name cannot
                              // be resolved, so the explicit check turns that into an
                              // initialization error naming the class.
                              if (_interceptorClassReflectedType == null)
                              {
                                  throw new RulesException(ErrorCode.ComponentInitializationError,
                                                            "Service Interceptor type: " + interceptorClassName);
                              }
                          }

                          _interceptorClassInitialized = true;
                      }
                      catch (BaseException)
                      {
                          throw;
                      }
                      catch (Exception e)
                      {
                          // Any other configuration or type-loading failure is wrapped with the
                          // same initialization error code.
                          throw new RulesException(e,
                                                    ErrorCode.ComponentInitializationError, "Service Interceptor");
                      }
                  }
              }
          }

          // Every call gets a new interceptor, so each RulesLocal has its own; the cast throws
          // InvalidCastException, unwrapped, if the configured type does not derive from
          // RulesInterceptor.
          if (_interceptorClassReflectedType != null)
          {
              interceptor = (RulesInterceptor)Activator.CreateInstance(_interceptorClassReflectedType);
          }
          else
          {
              interceptor = new RulesInterceptor();
          }

          return interceptor;
      }

      #endregion
   }
}
