/*
 * Declares an internal SettingsModule class in PrisaLor.Module that has no members.
 */
using System.IO;
using System.Security.Cryptography;
using PrisaLor.Model;
using Nancy;
using Nancy.ModelBinding;
using Nancy.Responses;
using Newtonsoft.Json;
using Path = System.IO.Path;

namespace PrisaLor.Module
{
    internal class SettingsModule
    {
    }
}
