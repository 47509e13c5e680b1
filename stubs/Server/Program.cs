// Stand-in for the booking office's web service: the appservices.asmx methods that HitService
// posts to, the NAC (GenerateNOC.aspx) and the notice PDFs (/Docs/*.pdf), with its state in memory.
// Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
// [--app-version 1.1 --app-update-type O|M --app-update-remarks TEXT --app-download-link URL]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Valrevex.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            var office = new BookingOffice(app.Configuration["app-version"] ?? "1.0", app.Configuration["app-update-type"] ?? "O",
                app.Configuration["app-update-remarks"] ?? "", app.Configuration["app-download-link"] ?? "");

            app.MapPost("/services/appservices.asmx/{method}", async (string method, HttpRequest request) =>
            {
                var form = await request.ReadFormAsync();
                // Every field comes encrypted by App.Encrypt, but the attached documents, which come as plain base64.
                var fields = form.Keys.ToDictionary(key => key, key => key.StartsWith("DocType_") ? form[key].ToString() : Decrypt(form[key]));
                object reply = office.Answer(method, fields);
                if (reply == null)
                    return Results.NotFound();
                // As an ASMX method that returns a string: the JSON inside <string>, as HitService reads it.
                return Results.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<string xmlns=\"http://tempuri.org/\">" + JsonSerializer.Serialize(reply) + "</string>", "text/xml", Encoding.UTF8);
            });
            app.MapGet("/GenerateNOC.aspx", (HttpRequest request) => Pdf(office.Nac(request.Query["ApplicationCode"], request.Query["mobile"])));
            app.MapGet("/Docs/{file}", (string file) => Pdf(office.Notice(file)));
            app.Run();
        }

        // DES with the app's key and IV, the web service's protocol (App.Encrypt).
        static string Decrypt(string base64)
        {
            using (var des = DES.Create())
            {
                byte[] input = Convert.FromBase64String(base64);
                byte[] plain = des.CreateDecryptor(Encoding.UTF8.GetBytes("CHANGEME"), Encoding.UTF8.GetBytes("CHANGEIV")).TransformFinalBlock(input, 0, input.Length);
                return Encoding.UTF8.GetString(plain).Trim();
            }
        }

        static IResult Pdf(string[] lines) => lines == null ? Results.NotFound() : Results.Bytes(OnePagePdf(lines), "application/pdf");

        // A one-page PDF of the lines, in the standard Helvetica font, which needs no font file.
        static byte[] OnePagePdf(string[] lines)
        {
            string text = string.Join(" T* ", lines.Select(line => "(" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj"));
            string content = "BT /F1 12 Tf 16 TL 50 790 Td " + text + " ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + Encoding.Latin1.GetByteCount(content) + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }
    }
}
