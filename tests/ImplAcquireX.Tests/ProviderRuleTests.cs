/*
 * Tests the rule providers, each of which turns a list of per-type rule entries into one value for
 * a row. An entry's Name holds a sample type number as text. In these cases a type with no entry
 * of its own takes the entry named "0", and matrix rows use only entries marked IsMatrix. The
 * block and method-name providers carry state from call to call, so the order of the asserts
 * matters.
 */
using System;
using System.Collections.Generic;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;
using Xunit;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX.Tests
{
    public class ProviderRuleTests
    {
        private static IdInfo Id(string name, string value, bool isMatrix = false)
        {
            return new IdInfo { Name = name, IdValue = value, IsMatrix = isMatrix };
        }

        private static ApiInfo Api(string name, string value, bool isMatrix = false)
        {
            return new ApiInfo { Name = name, ApiValue = value, IsMatrix = isMatrix };
        }

        [Fact]
        public void BlockRulesAdvanceAndKeepTheNumber()
        {
            var rules = new List<IdInfo> { Id("0", "4"), Id("1", "+2"), Id("2", "current"), Id("1", "+1", true), Id("3", "+x") };
            // The provider starts from 5, and the asserts below run in order on this one instance.
            var provider = new AcqXBlockProvider(5);

            // "+2" steps 5 to 7, and "current" for type 2 keeps 7.
            Assert.Equal(7, provider.GetId(1, false, rules));
            Assert.Equal(7, provider.GetId(2, false, rules));
            // A matrix row of type 1 takes the "+1" matrix entry, giving 8, and "+x" for type 3
            // leaves the number at 8.
            Assert.Equal(8, provider.GetId(1, true, rules));
            Assert.Equal(8, provider.GetId(3, false, rules));
            // Type 2 has no matrix entry and type 4 has no entry at all, so both take "0", which
            // sets the number to 4.
            Assert.Equal(4, provider.GetId(2, true, rules));
            Assert.Equal(4, provider.GetId(4, false, rules));
            // A null list gives 1, as does a fallback "first" that is neither a number, a step nor
            // "current".
            Assert.Equal(1, provider.GetId(1, false, null));
            Assert.Equal(1, provider.GetId(4, false, new List<IdInfo> { Id("0", "first") }));
        }

        [Fact]
        public void SampleIdRulesNameTheBlock()
        {
            var rules = new List<IdInfo> { Id("0", "Other"), Id("2", "QC {n}"), Id("4", "Wash n"), Id("1", "7"), Id("3", "ID") };
            var provider = new AcqXSampleIdProvider();

            // "{n}" takes the first argument, 4.
            Assert.Equal("QC 4", provider.GetIdName(4, 2, rules));
            // "Wash n" gives "Wash 1" and "ID" gives "1", while "7" and the fallback "Other" come
            // back as written.
            Assert.Equal("Wash 1", provider.GetIdName(4, 4, rules));
            Assert.Equal("7", provider.GetIdName(4, 1, rules));
            Assert.Equal("1", provider.GetIdName(4, 3, rules));
            Assert.Equal("Other", provider.GetIdName(4, 9, rules));
            Assert.Equal("1", provider.GetIdName(4, 2, null));
        }

        [Fact]
        public void AppendRulesApplyFromTheirStartId()
        {
            var rules = new List<BoolInfo>
            {
                new BoolInfo { Name = "0", BoolValue = false },
                new BoolInfo { Name = "3", IdNumber = "min:3", BoolValue = true },
                new BoolInfo { Name = "2", IdNumber = "min", BoolValue = true },
                new BoolInfo { Name = "1", IdNumber = "min:x", BoolValue = true }
            };
            var provider = new AcqXAppendProvider();

            // Type 3's "min:3" appends from id 3, so id 3 appends and id 2 does not.
            Assert.True(provider.IsAppend(3, 3, rules));
            Assert.False(provider.IsAppend(2, 3, rules));
            // Plain "min" does not append at id 5, and "min:x" appends at id 2 but not at id 1.
            Assert.False(provider.IsAppend(5, 2, rules));
            Assert.True(provider.IsAppend(2, 1, rules));
            Assert.False(provider.IsAppend(1, 1, rules));
            // Type 4 takes the false "0" entry. With a null list, or with no "0" entry, it
            // appends.
            Assert.False(provider.IsAppend(1, 4, rules));
            Assert.True(provider.IsAppend(1, 4, null));
            Assert.True(provider.IsAppend(1, 4, rules.GetRange(1, 3)));
        }

        [Fact]
        public void MassListRulesBuildTheListNames()
        {
            var rules = new List<ApiInfo>
            {
                Api("0", "Default.xml"), Api("1", "GetName,SampleId"), Api("2", "GetNextName,SampleId"), Api("3", "GetName"),
                Api("4", "GetNextName"), Api("5", "Fixed.xml"), Api("6", "GetName,Other")
            };
            var provider = new AcqXMassListNameProvider();

            // With ",SampleId" the number comes from "Sample 3": 3 for GetName and 4 for
            // GetNextName.
            Assert.Equal("CombinedList3.xml", provider.GetName(1, false, "Sample 3", rules));
            Assert.Equal("CombinedList4.xml", provider.GetNextName(2, false, "Sample 3", rules));
            // The rule's verb decides, so GetNextName on a GetName rule still gives list 3.
            Assert.Equal("CombinedList3.xml", provider.GetNextName(1, false, "Sample 3", rules));
            // Without ",SampleId", or with no number in the sample id, the names count from 1.
            Assert.Equal("CombinedList1.xml", provider.GetName(3, false, "Sample 3", rules));
            Assert.Equal("CombinedList2.xml", provider.GetName(4, false, "Sample 3", rules));
            Assert.Equal("CombinedList1.xml", provider.GetName(1, false, "Sample", rules));
            // Any other value is returned as the name, and "GetName,Other" yields only "GetName".
            Assert.Equal("Fixed.xml", provider.GetName(5, false, "Sample 3", rules));
            Assert.Equal("GetName", provider.GetName(6, false, "Sample 3", rules));
            // No matrix entry exists, so a matrix row takes "Default.xml" from "0".
            Assert.Equal("Default.xml", provider.GetName(1, true, "Sample 3", rules));
            Assert.Equal(string.Empty, provider.GetNextName(1, false, "Sample 3", null));
            // A trailing part that is not an integer throws, instead of counting from 1.
            Assert.Throws<FormatException>(() => provider.GetName(1, false, "Sample x", rules));
        }

        [Fact]
        public void MethodNameRulesBuildTheFileName()
        {
            var rules = new List<MethodNameInfo>
            {
                new MethodNameInfo { Name = "0", Format = "{blankmethod}_{idstring}" },
                new MethodNameInfo { Name = "3", Format = "{MsnMethod}__{rawname}_{idstring}_{other}" }
            };
            var provider = new AcqXMethodNameProvider();

            // {blankmethod} becomes the full-scan file name without its folder or extension, and
            // {idstring} becomes a two-digit number.
            Assert.Equal("/exp/Full_01", provider.GetFullPathNameWithoutExtension(1, "/exp", "/m/Full.meth", "/m/Msn.meth", "raw", rules));
            // Type 3's format comes out with a single underscore in place of the double one, and
            // the unknown {other} stays as written.
            Assert.Equal("/exp/Msn_raw_03_{other}", provider.GetFullPathNameWithoutExtension(3, "/exp", "/m/Full.meth", "/m/Msn.meth", "raw", rules));
            // With no rules, the full-scan method's name stands alone.
            Assert.Equal("/exp/Full", provider.GetFullPathNameWithoutExtension(3, "/exp", "/m/Full.meth", "/m/Msn.meth", "raw", null));

            // Without a "0" entry a type's own format still applies, and other types take the blank method.
            var typeOnly = rules.GetRange(1, 1);
            // The same arguments as before now give 04, so {idstring} depends on earlier calls to
            // the provider.
            Assert.Equal("/exp/Msn_raw_04_{other}", provider.GetFullPathNameWithoutExtension(3, "/exp", "/m/Full.meth", "/m/Msn.meth", "raw", typeOnly));
            Assert.Equal("/exp/Full", provider.GetFullPathNameWithoutExtension(1, "/exp", "/m/Full.meth", "/m/Msn.meth", "raw", typeOnly));
        }

        [Fact]
        public void ActionRulesNameTheActionsAndTheirParameters()
        {
            var rules = new List<ActionInfo>
            {
                new ActionInfo { Name = "0", PreValue = "Pre0", PostValue = "Post0" },
                new ActionInfo { Name = "1", IsMatrix = true, PreValue = "PreMatrix", PostValue = "PostMatrix" },
                new ActionInfo { Name = "2", PreValue = "Pre2", PostValue = "Post2" }
            };
            var provider = new AcqXActionsProvider();

            // Type 1 has only a matrix entry, so its non-matrix row falls back to "0". A matrix
            // row of type 2 passes over type 2's plain entry.
            Assert.Equal("PreMatrix", provider.GetPreActionName(1, true, rules));
            Assert.Equal("Pre0", provider.GetPreActionName(1, false, rules));
            Assert.Equal("Post2", provider.GetPostActionName(2, false, rules));
            Assert.Equal("Post0", provider.GetPostActionName(2, true, rules));
            Assert.Equal(string.Empty, provider.GetPostActionName(2, false, null));

            var detail = new ActionDetail
            {
                Parameters = new List<ActionParameter> { new ActionParameter { Name = "A" }, null, new ActionParameter(), new ActionParameter { Name = "B" } }
            };
            // Null and unnamed parameters are skipped with the order kept, and a detail without a
            // Parameters list gives no names.
            Assert.Equal(new[] { "A", "B" }, provider.GetAllParameterNames(detail));
            Assert.Empty(provider.GetAllParameterNames(new ActionDetail()));
        }
    }
}
