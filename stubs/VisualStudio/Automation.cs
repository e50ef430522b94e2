// Stand-in for the IDE's automation objects (EnvDTE, VSLangProj), which only the IDE itself makes.
// Each subclass stands for one automation interface and answers, as its own public members of the
// same names, only the members of it that the package calls; any other call fails.

#region Using directives

using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

#endregion

namespace VisualStudio
{
    public abstract class Automation : RealProxy
    {
        protected Automation(Type automationInterface) : base(automationInterface)
        {
        }

        /// <summary>
        /// Forwards a call made through the interface to the member of the same name.
        /// </summary>
        public override IMessage Invoke(IMessage message)
        {
            IMethodCallMessage call = (IMethodCallMessage)message;
            MethodInfo method = GetType().GetMethod(call.MethodName);
            if (method == null)
                return new ReturnMessage(new NotImplementedException(call.MethodName), call);

            try
            {
                return new ReturnMessage(method.Invoke(this, call.Args), null, 0, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException e)
            {
                return new ReturnMessage(e.InnerException, call);
            }
        }
    }
}
