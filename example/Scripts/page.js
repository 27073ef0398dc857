// The example page's own script: its error handler and the calls it makes on load.
function showError(data) {
    document.getElementById("error").innerHTML = data;
}

window.onload = function () {
    Demo.Calc.Add(2, 40);
    Demo.Calc.Hello(function (data) {
        document.getElementById("greeting").innerHTML = data;
    });
    Demo.Calc.Fail();
};
