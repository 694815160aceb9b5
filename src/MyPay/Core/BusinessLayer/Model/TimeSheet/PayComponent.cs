/*
 * Holds a named pay component with an identifier, a blankable-timesheet flag and an inactive flag,
 * and displays as its name.
 */
namespace MyPay.Core.BusinessLayer.Model.TimeSheet
{
    public class PayComponent
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsTimesheetBlankable { get; set; }
        /// <summary>
        /// Starts false, so both constructors yield an active component.
        /// </summary>
        public bool Inactive { get; set; } = false;
        public PayComponent(string name)
        {
            this.Name = name;
        }

        public PayComponent()
        {
        }

        public override string ToString()
        {
            // Gives null when Name was never set, as after the parameterless constructor.
            return this.Name;
        }
    }
}
