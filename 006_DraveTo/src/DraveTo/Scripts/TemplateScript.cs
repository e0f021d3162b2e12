/*
 * Placeholder nodes used inside a template map. TemplatedScript feeds its inputs into
 * TemplateInput outputs and reroutes connections aimed at TemplateOutput inputs and
 * TemplateReference nodes.
 */
using Ralrarex.Data;
using DraveTo;
using Microsoft.Xna.Framework;


namespace DraveTo.Scripts
{
    [Category("Templated Script")]
    [Node]
    public class TemplateInput : ScriptNode
    {
        public TemplateInput()
        {
            AddInput("In", null);
            AddOutput("Out", null);
        }
    }

    [Category("Templated Script")]
    [Node]
    public class TemplateOutput : ScriptNode
    {
        public TemplateOutput()
        {
            AddInput("In", null);
            AddOutput("Out", null);
        }
    }

    /// <summary>
    /// Has no terminals; other nodes use it only as a reference target.
    /// </summary>
    [Node]
    [Category("Templated Script")]
    public class TemplateReference : ScriptNode
    {
        public TemplateReference()
        {
        }
    }
}
