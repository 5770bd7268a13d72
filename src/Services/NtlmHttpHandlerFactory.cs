/*
 * Holds only a constant message listing the System.Net.Http handler types to keep in linker.xml,
 * so the linker doesn't strip them from a linked build.
 */
using System.Net.Http;

namespace TelveLix.Services
{
    public class NtlmHttpHandlerFactory
    {
        public const string LinkerTipText = @"
        Make sure you you've added the following types to your linker.xml:
        <linker>
            <assembly fullname=""System.Net.Http"">
                <type fullname=""System.Net.Http.HttpClientHandler*"" />
                <type fullname=""System.Net.Http.MonoWebRequestHandler*"" />
            </assembly>
        </linker>";
    }
}
