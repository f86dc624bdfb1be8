using System;
using System.Configuration;
using Xunit;
using LiteHost;

public class LiteHostTests
{
    [Fact]
    public void Smoke()
    {
        Assert.Equal("localhost", DnsCache.Resolve("127.0.0.1").HostName);
    }
}
