/*
 * Binds DataSourceLoadOptions action parameters: the attribute on the type points model binding at
 * this binder, which fills a fresh instance from request values looked up by key and always
 * reports success.
 */
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.Helpers;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace zenvavo.WebHelper;

[ModelBinder(BinderType = typeof(DataSourceLoadOptionsBinder))]
public class DataSourceLoadOptions : DataSourceLoadOptionsBase { }

public class DataSourceLoadOptionsBinder : IModelBinder
{
    public Task BindModelAsync(ModelBindingContext bindingContext) {
        DataSourceLoadOptions options = new DataSourceLoadOptions();
        // A key absent from the request yields null here, so the parser sees it as unset.
        DataSourceLoadOptionsParser.Parse(options, key => bindingContext.ValueProvider.GetValue(key).FirstOrDefault());
        bindingContext.Result = ModelBindingResult.Success(options);

        return Task.CompletedTask;
    }
}
