/*
 * Plain class with an empty body.
 */
using UnityEngine;


public class StoryUnlockStatus
{


}
