/*
 * Reads the XML configuration files shipped in the base directory, checks how file errors are
 * reported, and exercises the Configuration singleton that maps node names to end points. Write
 * puts test files next to the shipped ones and returns their full paths.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;

using FENVIVIK.Arrow.Demo;
using FENVIVIK.Arrow.Interception.FaultInjection;
using FENVIVIK.Arrow.Protocol;

using Xunit;

namespace FENVIVIK.Tests
{
	public class ConfigurationTests
	{
		private static string Write(string strName, string strContent)
		{
			string strPath = Path.Combine(TestSupport.BaseDirectory, strName);
			File.WriteAllText(strPath, strContent);
			return strPath;
		}

		[Fact]
		public void ShippedNodeAndInterceptorFilesAreRead()
		{
			// readConfigFile returns positional values, all as strings, so the port is "9002"
			// rather than 9002. Slots 5 and 6 map node names to IP and port strings.
			object[] objNode = (object[])new NodeFile(Path.Combine(TestSupport.BaseDirectory, "nodeB.xml")).readConfigFile();
			Assert.Equal("9002", objNode[0]);
			Assert.Equal("B", objNode[1]);
			Assert.Equal("A", objNode[2]);
			Assert.Equal("N", objNode[3]);
			Assert.Equal(new ArrayList { "A", "C" }, objNode[4]);
			Assert.Equal("127.0.0.1", ((Hashtable)objNode[5])["C"]);
			Assert.Equal("9003", ((Hashtable)objNode[6])["C"]);

			object[] objStab = (object[])new StabRInterceptorFile(Path.Combine(TestSupport.BaseDirectory, "stabB.xml")).readConfigFile();
			Assert.Equal("C", objStab[0]);
			Assert.Equal(new ArrayList { "A" }, objStab[1]);
			// stabC.xml gives null in its first slot.
			Assert.Null(((object[])new StabRInterceptorFile(Path.Combine(TestSupport.BaseDirectory, "stabC.xml")).readConfigFile())[0]);

			Assert.Equal("B.log", new LogInterceptorFile(Path.Combine(TestSupport.BaseDirectory, "logB.xml")).readConfigFile());
			// Reading logB.xml as a fault injector file gives null rather than an exception.
			Assert.Null(new FaultInjectorFile(Path.Combine(TestSupport.BaseDirectory, "logB.xml")).readConfigFile());
		}

		[Fact]
		public void ConfigurationFileErrors()
		{
			// Assert.Throws requires the exact type Exception, not a subclass, and the message
			// names the missing file.
			Exception excMissing = Assert.Throws<Exception>(delegate { new NodeFile("missing.xml").readConfigFile(); });
			Assert.Contains("does not exist", excMissing.Message);

			// Two nodes of one name stop the parse.
			string strNode = "<node><name>A</name><ip>127.0.0.1</ip><port>1</port></node>";
			// The same node element appears twice in one file, and the parse fails with exactly
			// ArgumentException.
			Assert.Throws<ArgumentException>(delegate { new NodeFile(Write("twice.xml", "<app-properties>" + strNode + strNode + "</app-properties>")).readConfigFile(); });

			// The log file name of an empty file is null from readConfigFile and "" from the property.
			LogInterceptorFile lifEmpty = new LogInterceptorFile(Write("emptylog.xml", "<app-properties></app-properties>"));
			Assert.Null(lifEmpty.readConfigFile());
			Assert.Equal("", lifEmpty.LogFileName);
		}

		[Fact]
		public void ConfigurationMapsNamesAndEndPoints()
		{
			Hashtable htIps = new Hashtable();
			Hashtable htPorts = new Hashtable();
			htIps["B"] = "127.0.0.1"; htPorts["B"] = "9002";
			htIps["A"] = "127.0.0.1"; htPorts["A"] = "9002";
			htIps["C"] = "127.0.0.1"; htPorts["C"] = "9003";
			// A host that does not resolve has no address, and matches no end point.
			htIps["D"] = "no-such-node.invalid"; htPorts["D"] = "9002";
			// Passing the tables creates the instance, and the parameterless overload returns that
			// same object afterwards.
			Configuration cfg = Configuration.getInstance(htIps, htPorts, "A");
			Assert.Same(cfg, Configuration.getInstance());

			Assert.Equal(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 9003), cfg.getProxyIdentifier("C").EndPoint);
			// The identifier is kept per name, so asking twice returns the same object.
			Assert.Same(cfg.getProxyIdentifier("C"), cfg.getProxyIdentifier("C"));
			Assert.Null(cfg.getProxyIdentifier("Z"));
			Assert.Equal("A", cfg.getNodeName(IPAddress.Parse("127.0.0.1"), 9002));
			Assert.Equal("", cfg.getNodeName(IPAddress.Parse("127.0.0.1"), 9009));

			// A name added with its end point is kept; a known name keeps its first end point.
			Assert.Equal(9003, cfg.getProxyIdentifier("CStab", IPAddress.Parse("127.0.0.1"), 9003).EndPoint.Port);
			// C is already known, so its stored 9003 wins over the 9100 passed here.
			Assert.Equal(9003, cfg.getProxyIdentifier("C", IPAddress.Parse("127.0.0.1"), 9100).EndPoint.Port);
		}
	}
}
