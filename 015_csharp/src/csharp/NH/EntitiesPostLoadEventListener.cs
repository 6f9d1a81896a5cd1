/*
 * For each ItemBase that NHibernate finishes loading, tells the owning NhItemContextDataAccess,
 * which it finds through the session's SessionLocalInterceptor. It then runs NHibernate's default
 * post-load handling.
 */
using System.Data.Common;
using NHibernate.Event.Default;

namespace RenriNex.Entities
{
	public class EntitiesPostLoadEventListener : DefaultPostLoadEventListener
	{
		public override void OnPostLoad(NHibernate.Event.PostLoadEvent e)
		{
			var item = e.Entity as ItemBase;
			var localInterceptor = (SessionLocalInterceptor)((NHibernate.Engine.ISessionImplementor)e.Session).Interceptor;

			if(item != null && localInterceptor.DataAccess != null)
			{
				localInterceptor.DataAccess.PerformItemInitialized(item);
			}

			base.OnPostLoad(e);
		}
	}
}
