/*
 * Checks the column texts that Program builds for the rules of the sample configuration: event
 * ids, source, category, user, event type, the full filter expression and the mail recipients.
 */
using System.Collections.Generic;
using ExportRules;
using selmcrmi.RulesSettings;
using Xunit;

namespace ExportRules.Tests
{
    /// <summary>
    /// The rules table's columns, from the rules of the shipped sample configuration.
    /// </summary>
    public class RulesTableTests
    {
        /// <summary>
        /// The rules are picked by position, so sample rule set 1 must keep at least five rules in
        /// this order; fewer rules make the type initializer throw.
        /// </summary>
        private static List<RuleInfo> m_security = new RulesManager().GetRulesForProfile(1);
        private static RuleInfo m_logonSuccess = m_security[0], m_logonFailures = m_security[1], m_accountChanges = m_security[2];
        private static RuleInfo m_auditPolicy = m_security[3], m_allEvents = m_security[4];

        [Fact]
        public void EventIdsListEqualValuesAndInclusiveRanges()
        {
            Assert.Equal("4624", Program.GetEventIDS(m_logonSuccess.Filter));
            // A range shows as low-high with both ends included, lists are joined by commas with
            // no spaces, and the rule with no such values shows "All".
            Assert.Equal("4625-4629", Program.GetEventIDS(m_logonFailures.Filter));
            Assert.Equal("All", Program.GetEventIDS(m_allEvents.Filter));
        }

        [Fact]
        public void SourceCategoryAndUserListTheirValues()
        {
            Assert.Equal("a,b", Program.GetSource(m_logonSuccess.Filter));
            Assert.Equal("Policy Change", Program.GetCategory(m_auditPolicy.Filter));
            Assert.Equal("admin,root", Program.GetUser(m_accountChanges.Filter));
            Assert.Equal("All", Program.GetSource(m_allEvents.Filter));
            Assert.Equal("All", Program.GetCategory(m_allEvents.Filter));
            Assert.Equal("All", Program.GetUser(m_allEvents.Filter));
        }

        [Fact]
        public void TypeShowsTheEventTypeTexts()
        {
            // Program.GetType takes a Filter, so it is a separate static method and not
            // object.GetType.
            Assert.Equal("Audit Failure", Program.GetType(m_logonFailures.Filter));
            Assert.Equal("Error,Warning", Program.GetType(new RulesManager().GetRulesForProfile(2)[0].Filter));
            Assert.Equal("All", Program.GetType(m_allEvents.Filter));
        }

        [Fact]
        public void AdvancedExpressionKeepsTheGrouping()
        {
            Assert.Equal("EVENTID Equal \"4624\" And (SOURCE Equal \"a\" Or SOURCE Equal \"b\")", Program.CreateFilterExpression(m_logonSuccess.Filter));
            // Without brackets, the links read in line order, and the extended line shows its own
            // field name rather than a column name.
            Assert.Equal("USERNAME Equal \"admin\" Or USERNAME Equal \"root\" And TargetUserName Equal \"guest\"", Program.CreateFilterExpression(m_accountChanges.Filter));
        }

        [Fact]
        public void MailtoListsKnownGroupsThenUsers()
        {
            // Group names come before user names in the joined list.
            Assert.Equal("Administrators,jsmith", Program.GetEmailUsersAndGroupsList(m_logonSuccess.ActionProfile));
            Assert.Equal("Nobody", Program.GetEmailUsersAndGroupsList(m_accountChanges.ActionProfile));
        }
    }
}
