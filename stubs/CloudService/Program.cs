// Stands in for the cloud web service's host: serves AxGenericWebService over SOAP 1.1 at the generated client's path.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SoapCore;

namespace CloudService
{
    /// <summary>
    /// dotnet run --project stubs/CloudService -- --urls http://127.0.0.1:PORT [--data FOLDER]
    /// The service answers at ServicePath (the address of AxGenericWebServiceClient without its
    /// host); the validation mails link to ValidationPath?code=CODE (GET), which validates the
    /// account.
    /// </summary>
    public class Program
    {
        public const string ServicePath = "/AppBLLPlus/ws/AxGenericWebService/AxGenericWebService.svc";
        public const string ValidationPath = "/AppBLLPlus/ws/AxGenericWebService/Validate";

        public static void Main(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Logging.AddFilter("SoapCore", LogLevel.Warning);

            CloudSettings settings = CloudSettings.From(builder.Configuration);
            CloudStore store = new CloudStore(settings.DataFolder);

            builder.Services.AddSingleton(settings);
            builder.Services.AddSingleton(store);
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddSoapCore();
            builder.Services.AddSingleton<IAxGenericWebService, AxGenericWebService>();

            WebApplication app = builder.Build();
            ((IApplicationBuilder)app).UseSoapEndpoint<IAxGenericWebService>(ServicePath, new SoapEncoderOptions(), SoapSerializer.DataContractSerializer);
            app.MapGet(ValidationPath, (string code) =>
            {
                lock (store.Gate)
                {
                    Account account = store.Data.Accounts.FirstOrDefault(a => code != null && a.ValidationCode == code);
                    if (account == null)
                        return Results.NotFound("Unknown validation code.");
                    account.Validated = true;
                    store.Save();
                    return Results.Text("The account " + account.UserName + " is validated.");
                }
            });

            Console.WriteLine("CloudService: data " + store.Folder + ", service path " + ServicePath);
            app.Run();
        }
    }
}
