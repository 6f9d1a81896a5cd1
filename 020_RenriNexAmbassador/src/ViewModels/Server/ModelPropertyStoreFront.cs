/*
 * Extends the view property store front with GetDefault calls that read defaults from a model
 * property store. Both calls turn their two expressions into property names. The shorter overload
 * uses the store's own Access. A typed init action is wrapped so it receives the result cast to S,
 * and the wrapper stays null when no action is given.
 */
using System;
using System.Linq.Expressions;

namespace RenriNex.ViewModels
{
	public class ModelPropertyStoreFront : ViewPropertyStoreFront
	{
		readonly ModelPropertyStore storeModel;
		readonly object model;

		public ModelPropertyStoreFront(ViewPropertyStore storeView, ModelPropertyStore storeModel, object model)
			: base(storeView)
		{
			this.storeModel = storeModel;
			this.model = model;
		}

		public S GetDefault<S, V>(Expression<Func<S>> expressionViewModel, Expression<Func<V>> expression, Action<S> actionInit = null, bool delayed = false)
		{
			return GetDefault(expressionViewModel, expression, storeModel.Access, actionInit, delayed);
		}

		public S GetDefault<S, V>(Expression<Func<S>> expressionViewModel, Expression<Func<V>> expression, ViewModelAccess access, Action<S> actionInit = null, bool delayed = false)
		{
			return (S)storeModel.GetDefault(ExpressionHelper.GetPropertyName(expressionViewModel), ExpressionHelper.GetPropertyName(expression), access, actionInit != null ?
				new Action<object>(viewModel =>
				{
					actionInit((S)viewModel);
				}) : null, false);
		}
	}
}
