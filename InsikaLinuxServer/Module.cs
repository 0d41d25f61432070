using global::System;
using global::System.Data;
using global::System.Diagnostics;
using global::System.Globalization;

using global::configini;

using global::InsikaLibrary;

namespace InsikaLinuxServer
{
}
