/*
 * Function kinds: none_fun is the zero default, then nop_fun, toggle through seq_fun, and finally
 * load, mov and the and, or, xor and not operations.
 */
namespace RALVAVIK.Lib.Devices.B12
{
    public enum FunEnum
    {
        none_fun,
        nop_fun,
        toggle_fun,
        push_fun,
        toff_fun,
        ons_fun,
        rtc_fun,
        master_fun,
        master_toggle_fun,
        msg_fun,
        vc_fun,
        rs_fun,
        seq_fun,
        load_fun,
        mov_fun,
        and_fun,
        or_fun,
        xor_fun,
        not_fun
    }

}
