/*
 * Wraps a Prism navigation service so that navigation failures surface as exceptions. Each method
 * forwards its arguments unchanged to the wrapped service. If the returned INavigationResult
 * carries an Exception, the method throws it; otherwise it returns the result unchanged. Callers
 * can therefore use try/catch, or ExecuteBlocking, which turns a thrown exception into an error
 * alert and a false result, instead of checking every result.
 */
using Prism.Navigation;
using System;
using System.Threading.Tasks;

namespace Meldaza
{
    public class NavigationServiceWrapper : INavigationService
    {
        /// <summary>
        /// The wrapped service, exposed so that callers can use it directly and receive results
        /// without the rethrow.
        /// </summary>
        public INavigationService NavigationService
        {
            get;
        }
        public NavigationServiceWrapper(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }
        #region GoBack

        public async Task<INavigationResult> GoBackAsync()
        {
            var result = await NavigationService.GoBackAsync();

            if (result.Exception != null)
            {
                // Rethrowing with throw result.Exception restarts the exception's stack trace at
                // this line, so the trace from inside the navigation call is not kept.
                throw result.Exception;
            }
                
            return result;
        }

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            var result = await NavigationService.GoBackAsync(parameters);

            if (result.Exception != null)
            {
                throw result.Exception;
            }
                
            return result;
        }

        /// <summary>
        /// With its defaults this overload also matches a call with no arguments, but the compiler
        /// picks the parameterless GoBackAsync above, because it prefers a candidate that needs no
        /// optional parameters filled in.
        /// </summary>
        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = default(bool?), bool animated = true)
        {
            var result = await NavigationService.GoBackAsync(parameters, useModalNavigation, animated);

            if (result.Exception != null)
            {
                throw result.Exception;
            }
                
            return result;
        }

        /// <summary>
        /// The key/value tuples go straight to the wrapped service's tuple overload; no parameter
        /// object is built here.
        /// </summary>
        public async Task<INavigationResult> GoBackAsync(params (string Key, object Value)[] parameters)
        {
            var result = await NavigationService.GoBackAsync(parameters);

            if (result.Exception != null)
            {
                throw result.Exception;
            }
            
            return result;
        }
        #endregion
        #region GoBackToRoot
        /// <summary>
        /// Same rethrow rule when going back to the root page; parameters may be null.
        /// </summary>
        public async Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
        {
            var result = await NavigationService.GoBackToRootAsync(parameters);

            if (result.Exception != null)
            {
                throw result.Exception;
            }
                
            return result;
        }

       
        #endregion
        #region Navigate
        /// <summary>
        /// The Uri and string forms forward to the matching overload of the wrapped service; the
        /// wrapper neither parses nor checks either one.
        /// </summary>
        public async Task<INavigationResult> NavigateAsync(Uri uri)
        {
            var result = await NavigationService.NavigateAsync(uri);
            
            if (result.Exception != null)
            {
                throw result.Exception;
            }
            
            return result;
        }

        public async Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters)
        {
            var result = await NavigationService.NavigateAsync(uri, parameters);
            
            if (result.Exception != null)
            {
                throw result.Exception;
            }
            
            return result;
        }

        public async Task<INavigationResult> NavigateAsync(string name)
        {
            var result = await NavigationService.NavigateAsync(name);
         
            if (result.Exception != null)
            {
                throw result.Exception;
            }
            
            return result;
        }

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            var result = await NavigationService.NavigateAsync(name, parameters);
   
            if (result.Exception != null)
            {
                throw result.Exception;
            }
            
            return result;
        }

        /// <summary>
        /// A null useModalNavigation is passed through, leaving the choice between modal and
        /// non-modal navigation to the wrapped service; animated defaults to true.
        /// </summary>
        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = default(bool?), bool animated = true)
        {
            var result = await NavigationService.NavigateAsync(name, parameters, useModalNavigation, animated);
            
            if (result.Exception != null)
            {
              throw result.Exception;
            }
            
            return result;
        }

        /// <summary>
        /// Uri counterpart of the previous overload, with the same defaults and the same exception
        /// rule.
        /// </summary>
        public async Task<INavigationResult> NavigateAsync(Uri uri, INavigationParameters parameters = null, bool? useModalNavigation = default(bool?), bool animated = true)
        {
            var result = await NavigationService.NavigateAsync(uri, parameters, useModalNavigation, animated);

            if (result.Exception != null)
            {
              throw result.Exception;
            }
            
            return result;
        }

        public async Task<INavigationResult> NavigateAsync(string name, params (string Key, object Value)[] parameters)
        {
            var result = await NavigationService.NavigateAsync(name, parameters);
            
            if (result.Exception != null)
            {
              throw result.Exception;
            }
            
            return result;
        }

        /// <summary>
        /// Only Exception is checked, so a result that reports failure with a null Exception is
        /// returned rather than thrown.
        /// </summary>
        public async Task<INavigationResult> NavigateAsync(Uri uri, params (string Key, object Value)[] parameters)
        {
            var result = await NavigationService.NavigateAsync(uri, parameters);
            
            if (result.Exception != null)
            {
              throw result.Exception;
            }
            
            return result;
        }
        #endregion

    }
}
