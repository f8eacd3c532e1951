/*
 * Concrete behaviour adding nothing to BackgroundPlaneAbstractBehaviour; all logic is inherited.
 */
#region USING_DIRECTIVES

using UnityEngine;

#endregion // USING_DIRECTIVES


namespace Vuforia
{
    public class BackgroundPlaneBehaviour : BackgroundPlaneAbstractBehaviour
    {
    }
}
